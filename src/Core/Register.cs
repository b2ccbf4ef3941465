using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using Newtonsoft.Json;

namespace SolmeRen.Core
{
    internal sealed class Register
    {
        private const string FileEncpubk =
            "<RSAKeyValue><Modulus>uJULCTZiJ8n4n/nirHeXrNFTsE9mZPgDhtAL7Ug9KkPzyhgd7jEmheVOshN4ar2IjX5g1JfeVt4luMXrWvxQ3IFwDJuuAm7amSySiBLQnXbBVTmARTNprnzC/yyKxIm4J4bU/bXoedX5NBRyJbnub14zQeolOTzsuM6qVTc7D6M=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        private const string FilePK = "YOUR_RSA_PRIVATE_KEY_XML";

        private string _mac;
        private BnHelper _helper;
        private string _appdatahome;

        private string GetMac()
        {
            if (string.IsNullOrEmpty(_mac))
            {
                // Only the first adapter that is Up supplies the address. If none is Up the cache
                // stays empty and the scan repeats on the next call.
                _mac = string.Empty;
                var adapters = NetworkInterface.GetAllNetworkInterfaces();
                foreach (var nic in adapters)
                {
                    if (nic.OperationalStatus == OperationalStatus.Up)
                    {
                        _mac = _mac + nic.GetPhysicalAddress();
                        break;
                    }
                }
            }

            return _mac;
        }

        public string appdatahome
        {
            get
            {
                if (string.IsNullOrEmpty(_appdatahome))
                {
                    try
                    {
                        // An unset "appdata" variable gives null, which makes Path.Combine throw,
                        // so the application's base directory is used instead.
                        _appdatahome = Path.Combine(Environment.GetEnvironmentVariable("appdata"),
                            "PrireVel PDF Convert Pro");
                    }
                    catch (Exception)
                    {
                        _appdatahome = AppDomain.CurrentDomain.BaseDirectory;
                    }

                    if (!Directory.Exists(_appdatahome))
                    {
                        Directory.CreateDirectory(_appdatahome);
                    }
                }

                return _appdatahome;
            }
        }

        private BnHelper GetHelper()
        {
            return _helper ?? (_helper = new BnHelper());
        }

        private void Save(UserInfoModel k)
        {
            var t = JsonConvert.SerializeObject(k);
            var helper = GetHelper();
            var val = helper.Encryption(t,
                FileEncpubk);
            var file = Path.Combine(appdatahome, "usr.cfg");
            File.WriteAllText(file, val);
        }

        private bool TryGet(out UserInfoModel ui)
        {
            var rtnVal = false;
            var usrinfo = string.Empty;
            var path = Path.Combine(appdatahome, "usr.cfg");
            if (File.Exists(path))
            {
                using (var fileInfoText = new FileInfo(path).OpenText())
                {
                    var value = fileInfoText.ReadToEnd();
                    usrinfo = GetHelper().Decrypt(value, FilePK);
                }
            }

            var mac = GetMac();
            // Set before parsing so the out value always carries the current Mac, even when this
            // returns false.
            ui = new UserInfoModel { Mac = mac };
            try
            {
                var model = JsonConvert.DeserializeObject<UserInfoModel>(usrinfo);
                if (model != null)
                {
                    // A saved record counts only with a token and a Mac equal to this machine's,
                    // so a usr.cfg copied from another machine falls through to the trial path. A
                    // null stored Mac throws here, which the catch turns into false.
                    if (!string.IsNullOrEmpty(model.Token) && model.Mac.Equals(mac))
                    {
                        ui = model;
                        rtnVal = true;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return rtnVal;
        }

        public bool SetLicense(string licensedTo, string serialNumber)
        {
            try
            {
                var web = new WebUtils();
                var dic = new Dictionary<string, string>();
                dic.Add("account.licenseTo", licensedTo);
                dic.Add("account.serialNumber", serialNumber);
                dic.Add("account.mac", GetMac());
                var rsp = web.DoPost<ResponseModel<UserInfoModel>>("checkLicense", dic);
                // Only code 1 is saved. The name, serial and Mac sent are written over the server
                // data so that TryGet's Mac check matches later.
                var toSave = rsp.code == 1;
                if (toSave)
                {
                    var userInfoModel = rsp.data;
                    userInfoModel.licensedTo = licensedTo;
                    userInfoModel.serialNumber = serialNumber;
                    userInfoModel.Mac = GetMac();
                    Save(userInfoModel);
                }
                var s = toSave;
                return s;
            }
            catch (Exception)
            {
                // Network or parsing failures report as unlicensed.
                return false;
            }
        }

        public UserInfoModel GetUserInfo()
        {
            UserInfoModel rtnVal;

            if (!TryGet(out rtnVal))
            {
                rtnVal = new UserInfoModel();
                rtnVal.Mac = GetMac();
                var file = Path.Combine(appdatahome, "db.cfg");
                var firstdate = DateTime.Now.ToString("yyyy-MM-dd");
                tmpinfo info = null;
                if (File.Exists(file))
                {
                    firstdate = new FileInfo(file).CreationTime.ToString("yyyy-MM-dd");
                    string str;
                    using (var fileInfoText = new FileInfo(file).OpenText())
                    {
                        str = fileInfoText.ReadToEnd();
                    }

                    var s = GetHelper().Decrypt(str, FilePK);
                    info = JsonConvert.DeserializeObject<tmpinfo>(s);
                }

                if (info != null)
                {
                    // Dates in yyyy-MM-dd form compare correctly as strings, so this keeps the
                    // earlier of the db.cfg creation date and the stored FirstUse. This change is
                    // never written back to the file.
                    if (string.Compare(firstdate, info.FirstUse) < 0)
                    {
                        info.FirstUse = firstdate;
                    }
                }
                else
                {
                    info = new tmpinfo();
                    try
                    {
                        var web = new WebUtils();
                        var dic = new Dictionary<string, string>();
                        dic.Add("account.mac", rtnVal.Mac);
                        var rspval = web.DoPost<ResponseModel<tmpinfo>>("freeTrail", dic);

                        if (rspval.code == 1)
                        {
                            info.FirstUse = Cryptography.Decrypt(rspval.data.FirstUse);
                        }
                        else
                        {
                            // Any other code records 0001-01-01 as the first use.
                            info.FirstUse = DateTime.MinValue.ToString("yyyy-MM-dd");
                        }
                    }
                    catch (Exception )
                    {
                        // Offline, firstdate is today, or the creation date of a db.cfg that held
                        // no record.
                        info.FirstUse = firstdate;
                    }

                    // db.cfg is written only when no record was read from it.
                    var log = JsonConvert.SerializeObject(info);
                    var helper = GetHelper();
                    var _enlog = helper.Encryption(log, FileEncpubk);
                    File.WriteAllText(file, _enlog);
                }

                rtnVal.FirstRunDateTime = info.FirstUse;
            }

            return rtnVal;
        }
    }

    class tmpinfo
    {
        public string FirstUse { get; set; }
    }
}
