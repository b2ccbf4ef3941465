/*
 * DoPost appends action to the "server" app setting with no separator between them. It sends the
 * pairs as a form POST through WebClient and deserializes the UTF-8 reply as JSON into T; a failed
 * request throws to the caller.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace SolmeRen.Core
{
    internal class WebUtils
    {
        /// <summary>
        /// Posts the pairs form-encoded to the server's action and reads the JSON answer
        /// </summary>
        public T DoPost<T>(string action, Dictionary<string, string> parameters)
        {
            var url = ConfigurationManager.AppSettings["server"] + action;
            var values = new NameValueCollection();
            foreach (var p in parameters)
                values.Add(p.Key, p.Value);
            using (var client = new WebClient())
            {
                var rsp = client.UploadValues(url, "POST", values);
                return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(rsp));
            }
        }
    }
}
