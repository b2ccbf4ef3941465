/*
 * Exposes a single message string as a view model property.
 */
using System.Runtime.CompilerServices;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;

namespace SolmeRen.ViewModel
{
    public class BnMessageViewModel
    {
        /// <summary>
        /// Virtual, so a DevExpress POCO-generated subclass can raise change notifications for it.
        /// </summary>
        public virtual string msg { get; set; }
    }
}
