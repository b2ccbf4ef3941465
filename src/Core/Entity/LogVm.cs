using System;

namespace SolmeRen.Core.Entity
{
    internal sealed class LogVm
    {
        /// <summary>
        /// Token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 通常是MAC
        /// </summary>
        public string Mac { get; set; }

        /// <summary>
        /// 日志类型
        /// </summary>
        public string LogType { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string Msg { get; set; }

        public LogVm()
        {
            // Each new instance gets its own GUID string as Token; the public setter can still
            // overwrite it.
            Token = Guid.NewGuid().ToString();
        }
    }
}
