/*
 * Runs the base WPF startup, switches the calling thread's culture and UI culture to copies with a
 * dollar currency symbol and culture-independent date formats, and then applies licenses to five
 * Aspose libraries on a background task. The license text comes from configuration, is decrypted
 * once, and is fed to every library from one shared in-memory stream.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Aspose.CAD;
using DevExpress.Xpf.Core;
using SolmeRen.Core;
using Aspose.Words;
using Aspose.Cells;

namespace SolmeRen
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            Start(() => base.OnStartup(e), this);
        }

        public static void Start(Action baseStart, Application application)
        {
            // The base startup runs first, so the culture change and licensing happen only after
            // it returns.
            baseStart();
            SetCultureInfo();
            // Licensing runs on a thread-pool task, so startup returns without waiting for it.
            Task.Factory.StartNew(() =>
                {

            var bnConfig = new SolmeRen.Core.BnConfig();
            var license =
                "<RSA_PRIVATE_KEY_XML_PLACEHOLDER>";
            // Decrypts the license text from configuration with the key string above; this plain
            // text is what every SetLicense call below reads.
            string nCode = new Core.BnHelper().Decrypt(bnConfig.GetAsposeLicense(), license);
            using (MemoryStream lic = new MemoryStream())
            {
                var writer = new StreamWriter(lic);
                writer.Write(nCode);
                writer.Flush();

                // Each SetLicense call reads the stream forward, so Position is reset to 0 before
                // every call; without this, later libraries would start reading at the end of the
                // stream.
                lic.Position = 0;
                new Aspose.Words.License().SetLicense(lic);

                lic.Position = 0;
                new Aspose.Pdf.License().SetLicense(lic);

                lic.Position = 0;
                new Aspose.Slides.License().SetLicense(lic);

                lic.Position = 0;
                new Aspose.Cells.License().SetLicense(lic);

                lic.Position = 0;
                new Aspose.CAD.License().SetLicense(lic);
            }
                });
        }

        /// <summary>
        /// The current cultures are cloned because they may be read-only; only the calling thread's
        /// settings change.
        /// </summary>
        private static void SetCultureInfo()
        {
            var info = (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
            info.NumberFormat.CurrencySymbol = "$";
            info.DateTimeFormat = new System.Globalization.DateTimeFormatInfo();
            System.Threading.Thread.CurrentThread.CurrentCulture = info;

            var uiInfo = (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentUICulture.Clone();
            uiInfo.NumberFormat.CurrencySymbol = "$";
            uiInfo.DateTimeFormat = new System.Globalization.DateTimeFormatInfo();
            System.Threading.Thread.CurrentThread.CurrentUICulture = uiInfo;
        }
    }
}
