/*
 * Tests the trial, licence and version logic of MainViewModel against an ApiServer.Server
 * instance. The constructor points appdata at a new folder and starts the server on the _data
 * folder, and Dispose stops it. Since xUnit builds a new instance for each test, every test starts
 * with an empty trial record. The tests edit the server's trials.json and versions.json in _data
 * to steer what the view model sees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.Mvvm;
using Newtonsoft.Json;
using SolmeRen.ViewModel;
using Xunit;

namespace SolmeRen.Tests
{
    /// <summary>The trial, registration and version check against the server stand-in, on the port of App.config.</summary>
    public class TrialTests : IDisposable
    {
        private readonly string _data = TestFolder.Create();
        private readonly ApiServer.Server _server;

        public TrialTests()
        {
            // Giving appdata a fresh folder keeps saved licence files from one test out of the
            // next.
            Environment.SetEnvironmentVariable("appdata", TestFolder.Create());
            _server = new ApiServer.Server(18457, _data);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void ANewMachineGetsSevenDaysOnEachStart()
        {
            var first = MainViewModel.Create();
            var next = MainViewModel.Create();
            // Two starts on the same machine leave a single trial entry. Both view models then see
            // the same seven days.
            Assert.Single(Trials());
            foreach (var vm in new[] { first, next })
            {
                Assert.True(vm.CanUse);
                Assert.False(vm.IsVip);
                // The expected text includes the surrounding spaces exactly.
                Assert.Equal(" (7 days left) ", vm.LeftDays);
            }
        }

        [Fact]
        public void AMachineTheServerFirstSawTenDaysAgoCanNotUseTheProgram()
        {
            MainViewModel.Create();
            // Every recorded machine is moved back ten days in yyyy-MM-dd form. The next Create
            // then reads that date and refuses use.
            var tenDaysAgo = Trials().ToDictionary(x => x.Key, x => DateTime.Now.AddDays(-10).ToString("yyyy-MM-dd"));
            File.WriteAllText(Path.Combine(_data, "trials.json"), JsonConvert.SerializeObject(tenDaysAgo));
            Assert.False(MainViewModel.Create().CanUse);
        }

        [Fact]
        public void TheServerRefusesASerialNumberAndNothingIsSaved()
        {
            Assert.False(new Core.Register().SetLicense("Owner", "SERIAL-0001"));
            // SetLicense returning false must leave no usr.cfg in the program's appdata folder,
            // and a new view model must not be VIP.
            Assert.False(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("appdata"), "PrireVel PDF Convert Pro", "usr.cfg")));
            Assert.False(MainViewModel.Create().IsVip);
        }

        [Fact]
        public void TheVersionCheckOffersOnlyANewerVersion()
        {
            var dialog = new MessageDialogDouble();
            // The dialog is registered under the key "m". Messages counts every prompt that
            // OnLoaded raises.
            ServiceContainer.Default.RegisterService("m", dialog);
            var vm = MainViewModel.Create();
            var own = typeof(MainViewModel).Assembly.GetName().Version.ToString();

            WriteVersion("9.0.0.0");
            // The version file is written after Create, so the check must happen in OnLoaded.
            vm.OnLoaded();
            Assert.Contains("[9.0.0.0]", Assert.Single(dialog.Messages));

            WriteVersion(own);
            vm.OnLoaded();
            // Once the latest version equals the assembly's own version, no further message
            // appears and the count stays at one.
            Assert.Single(dialog.Messages);
        }

        private Dictionary<string, string> Trials()
        {
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(_data, "trials.json")));
        }

        private void WriteVersion(string latest)
        {
            // LatestVersion and RequiredVersion are both set to the given version. The entry is
            // written as a one-element JSON array.
            var version = new { DownLoadUrl = "http://127.0.0.1/", LatestVersion = latest, RequiredVersion = latest, IgnorVersion = "0.0.0.0", created = DateTime.Now, LogLevel = 2 };
            File.WriteAllText(Path.Combine(_data, "versions.json"), JsonConvert.SerializeObject(new[] { version }));
        }
    }
}
