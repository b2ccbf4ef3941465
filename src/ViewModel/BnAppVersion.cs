/*
 * Holds update information as plain settable properties with no logic: download URL, several
 * version strings, a log level, and an optional creation time.
 */
using System;
using System.Windows;
using DevExpress.Mvvm;

namespace SolmeRen.ViewModel
{
    public class BnAppVersion
    {
        public String DownLoadUrl { get; set; }
        public String LatestVersion { get; set; }
        public String OptionalVersion { get; set; }
        public String RequiredVersion { get; set; }
        public String IgnorVersion { get; set; }
        /// <summary>
        /// Nullable, so the creation time may be absent.
        /// </summary>
        public DateTime? created { get; set; }
        public int LogLevel { get; set; }
    }
}
