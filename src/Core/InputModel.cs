/*
 * Tracks one input file's conversion state as a DevExpress POCO view model, deriving display and
 * permission flags from Status, OutPut and FileName.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using System.IO;

namespace SolmeRen.Core
{
    public class InputModel
    {
        public virtual string FileName {get;set;}
        public virtual string Size {get;set;}

        public virtual string Pages {get;set;}

        public virtual int Status {get;set;}

        public virtual string PageRange {get;set;}

        public virtual string OutPut {get;set;}

        public virtual string ConvertError {get;set;}
        
        /// <summary>
        /// Picks a format string by Status: 0 not started, 100 success, -1 error, anything else
        /// progress.
        /// </summary>
        [DependsOnProperties("Status", "OutPut")]
        public string StatusFormat => Status == 0 ? "Not Start:{0:p}" : Status == 100 ? "Success:{0:p}" : Status == -1 ? "Error:{0:p}" : "Progress: {0:p}";
        [DependsOnProperties("FileName")]
        public string FileNameDisplay => string.IsNullOrEmpty(FileName) ? string.Empty : Path.GetFileName(FileName);

        [DependsOnProperties("Status", "OutPut")]
        public bool IsValidOutPut => Status >= 100 && !string.IsNullOrEmpty(OutPut);
        
        /// <summary>
        /// Allows a start before any run (0) or after completion (100 or more); -1 and progress
        /// values block it.
        /// </summary>
        [DependsOnProperties("Status")]
        
        public bool CanStart => Status >= 100 || Status == 0;

        public static InputModel Create() =>  ViewModelSource.Create(() => new InputModel());
	}
}
