// Stand-in for the service's servers (REST API, OAuth, streams, upload, URL shortener,
// version check, profile images, and mail), written for local runs and tests.
// Usage: mono TwitterServer.exe [basePort] [seed.json]   (basePort defaults to 18081)
using System;
using System.IO;
using System.Threading;

namespace TwitterServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int basePort = args.Length > 0 ? int.Parse(args[0]) : 18081;
            string seed = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            Server server = new Server(seed, basePort);
            server.Start();
            Console.WriteLine("Stand-in servers on 127.0.0.1, base port {0}:", basePort);
            Console.WriteLine("  https://api.twitter.com/        -> {0}  (REST 1.1, profile images, pictures)", server.Url(Server.Api));
            Console.WriteLine("  https://twitter.com/            -> {0}  (OAuth sign-in)", server.Url(Server.Web));
            Console.WriteLine("  https://userstream.twitter.com/ -> {0}", server.Url(Server.UserStream));
            Console.WriteLine("  https://stream.twitter.com/     -> {0}", server.Url(Server.Stream));
            Console.WriteLine("  https://upload.twitter.com/     -> {0}", server.Url(Server.Upload));
            Console.WriteLine("  http://shorturl.example/        -> {0}", server.Url(Server.ShortUrl));
            Console.WriteLine("  http://labo.example/            -> {0}", server.Url(Server.Labo));
            Console.WriteLine("  SMTP 127.0.0.1:{0}, POP 127.0.0.1:{1}", basePort + Server.Smtp, basePort + Server.Pop);
            Console.WriteLine("Sign in: GET {0}oauth/request_token, then open {0}oauth/authorize?oauth_token=<request token>", server.Url(Server.Web));
            foreach (User u in server.GetUsers())
            {
                Console.WriteLine("  user @{0} (id {1}) token {2} secret {3}", u.ScreenName, u.Id, u.Token, u.Secret);
            }
            // Runs until killed; it needs no console input, so it also runs in the background.
            new ManualResetEvent(false).WaitOne();
        }
    }
}
