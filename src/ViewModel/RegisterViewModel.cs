/*
 * Holds registration input: the licensee name and serial number.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;

namespace SolmeRen.ViewModel
{
    public class RegisterViewModel
    {
        /// <summary>
        /// Virtual, so a POCO-generated subclass can add change notification.
        /// </summary>
        public virtual string LicensedTo { get; set; }
        public virtual string SerialNumber { get; set; }
    }
}
