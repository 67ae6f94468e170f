// Stand-in for the Prime API server, the maker's web API: the location method (1556) looked up by address prefix
// in locations.csv, and the connection data downloads served from a folder. It listens on 127.0.0.1 only.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PrimeApi
{
    public static class PrimeApiServer
    {
        /// <summary>
        /// Serve until stopped: PrimeApi PORT [DOWNLOAD_FOLDER]
        /// </summary>
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "downloads"));
            Console.WriteLine("Prime API stand-in on http://127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Start answering on 127.0.0.1 at the port, the downloads served from the folder
        /// </summary>
        public static HttpListener Start(int port, string folder)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    Answer(await listener.GetContextAsync(), folder);
                }
            });
            return listener;
        }

        private static void Answer(HttpListenerContext context, string folder)
        {
            var path = context.Request.Url.AbsolutePath;
            var file = Path.Combine(folder, Path.GetFileName(path));
            if (path == "/api/1556/0")
            {
                // the ip as the city with its country, else the caller's own row
                var ip = context.Request.QueryString["ip"];
                var row = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "locations.csv")).Select(x => x.Split(','))
                    .First(x => (ip ?? context.Request.RemoteEndPoint.Address.ToString()).StartsWith(x[0]));
                context.Response.Close(JsonSerializer.SerializeToUtf8Bytes(new { City = ip ?? row[1], CountryCode = row[2] }), false);
            }
            else if (path.StartsWith("/Downloads/Link/linuxopenvpn/") && File.Exists(file))
            {
                context.Response.Close(File.ReadAllBytes(file), false);
            }
            else
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }
    }
}
