// Stand-in for the vendor's server (checkVersion, freeTrail, checkLicense, log), on HttpListener at 127.0.0.1 only.
// It keeps its data in the folder it is given. As a licence server it refuses every serial number. See README.md.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace ApiServer
{
    /// <summary>
    /// Main starts the listener and then sleeps forever, while Serve loops on one background thread
    /// until GetContext throws one of the two exceptions it catches. For each request, Serve reads
    /// the body, takes the action from the last segment of the URL path, and decodes the form
    /// pairs. It answers in JSON: status 404 with "unknown action" when Answer returns null, and
    /// status 500 with the exception's message when handling throws. Answer runs under one lock.
    /// FirstUse keeps the first date it records for a MAC, so every later freeTrail call for that
    /// MAC gets the same encrypted date.
    /// </summary>
    public class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _dataFolder;
        private readonly object _lock = new object();

        public Server(int port, string dataFolder)
        {
            _dataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ApiServer.exe PORT DATA_FOLDER");
                Environment.Exit(2);
            }
            using (var server = new Server(int.Parse(args[0]), args[1]))
            {
                server.Start();
                Console.WriteLine("listening on 127.0.0.1:{0}, data in {1}", args[0], args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                string answer;
                try
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    answer = Answer(context.Request.Url.Segments[context.Request.Url.Segments.Length - 1], Form(body));
                    context.Response.StatusCode = answer == null ? 404 : 200;
                }
                catch (Exception ex)
                {
                    answer = JsonConvert.SerializeObject(new { code = 0, msg = ex.Message });
                    context.Response.StatusCode = 500;
                }
                var bytes = Encoding.UTF8.GetBytes(answer ?? "{\"code\":0,\"msg\":\"unknown action\"}");
                try
                {
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // the client has gone: only its request is lost
                    context.Response.Abort();
                }
            }
        }

        private string Answer(string action, NameValueCollection form)
        {
            lock (_lock)
            {
                switch (action)
                {
                    case "checkVersion":
                        return File.ReadAllText(Path.Combine(_dataFolder, "versions.json"));
                    case "freeTrail":
                        return JsonConvert.SerializeObject(new { code = 1, data = new { FirstUse = Encrypt(FirstUse(form["account.mac"] ?? string.Empty)) } });
                    case "checkLicense":
                        return JsonConvert.SerializeObject(new { code = 0, msg = "The serial number is not valid." });
                    case "log":
                        File.AppendAllText(Path.Combine(_dataFolder, "log.txt"), string.Format("{0:u} {1} {2} {3}{4}", DateTime.Now, form["Mac"], form["LogType"], form["Msg"], Environment.NewLine));
                        return JsonConvert.SerializeObject(new { code = 1 });
                    default:
                        return null;
                }
            }
        }

        /// <summary>The form-encoded pairs of a post (System.Web is left out: in-process on Mono it takes over the
        /// configuration that the program reads).</summary>
        private static NameValueCollection Form(string body)
        {
            var form = new NameValueCollection();
            foreach (var pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                form.Add(Unescape(parts[0]), parts.Length > 1 ? Unescape(parts[1]) : string.Empty);
            }
            return form;
        }

        private static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        /// <summary>The day this MAC was first seen, recorded in trials.json on first sight.</summary>
        private string FirstUse(string mac)
        {
            var path = Path.Combine(_dataFolder, "trials.json");
            var trials = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
            if (!trials.ContainsKey(mac))
            {
                trials[mac] = DateTime.Now.ToString("yyyy-MM-dd");
                File.WriteAllText(path, JsonConvert.SerializeObject(trials, Formatting.Indented));
            }
            return trials[mac];
        }

        /// <summary>The product's fixed cipher, as the program deciphers it: AES, Base64.</summary>
        private static string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes("PrireVel PDF Convert Pro"));
                aes.IV = new byte[16];
                var data = Encoding.UTF8.GetBytes(text);
                using (var encryptor = aes.CreateEncryptor())
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
