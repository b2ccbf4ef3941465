/*
 * Info, Warn and Err stand for levels 1, 2 and 3. Log drops a message below the static LogLevel,
 * copies the static UserInfo's Mac, and posts the fields to the "log" action through WebUtils on a
 * pool task, so the caller never waits for the post or sees its error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolmeRen.Core.Entity;

namespace SolmeRen.Core
{
    /// <summary>
    /// Sends each message at or above LogLevel to the server's log action, in the background
    /// </summary>
    internal class BnLogger
    {
        public static int LogLevel;
        public static UserInfoModel UserInfo;

        public void Info(string msg)
        {
            Log(1, "Info", msg);
        }

        public void Warn(string msg)
        {
            Log(2, "Warn", msg);
        }

        public void Err(string msg)
        {
            Log(3, "Err", msg);
        }

        private void Log(int level, string logType, string msg)
        {
            // With LogLevel 2, Warn and Err are kept and Info is dropped; 0 or 1 keeps all, and 4
            // or more keeps none.
            if (level < LogLevel)
                return;
            var user = UserInfo;
            var vm = new LogVm { Mac = user == null ? string.Empty : user.Mac, LogType = logType, Msg = msg };
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var dic = new Dictionary<string, string>();
                    dic.Add("Token", vm.Token);
                    dic.Add("Mac", vm.Mac);
                    dic.Add("LogType", vm.LogType);
                    dic.Add("Msg", vm.Msg);
                    new WebUtils().DoPost<ResponseModel<object>>("log", dic);
                }
                catch (Exception)
                {
                    // a failed post is dropped
                }
            });
        }
    }
}
