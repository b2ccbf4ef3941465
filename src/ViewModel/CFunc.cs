/*
 * Describes a selected function as a key plus its input file collection.
 */
using System.Collections.ObjectModel;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.DataAnnotations;
using SolmeRen.Core;

namespace SolmeRen.ViewModel
{
    public class CFunc
    {
        /// <summary>
        /// ViewModelSource builds a runtime subclass that raises change notifications for virtual
        /// members. Only Key is virtual, so it is the only member that notifies.
        /// </summary>
        public static CFunc Create() { return ViewModelSource.Create(() => new CFunc()); }
        public CFunc() { }
        public virtual string Key { get; set; }
        /// <summary>
        /// Not initialized here, so it stays null until assigned.
        /// </summary>
        public ObservableCollection<InputModel> InputFiles { get; set; }
    }
}
