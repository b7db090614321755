/*
 * Starts a local Server for each test and redirects the program's service hosts to it, writes and
 * reads the Setting.xml the program loads from the current folder, and posts as another user
 * through the OAuth client. Tests call Start before creating a form or client, so the URL map
 * already points at the local server when the first request is made.
 */
using System;
using System.IO;
using TwitterServer;

namespace NorsaTec.Tests
{
    /// <summary>
    /// Starts the service stand-in on fresh ports and points the program's service URLs at it.
    /// </summary>
    static class Service
    {
        /// <summary>
        /// Next starting port; each Start advances it by 10, so two servers in one run never get
        /// the same starting port, e.g. 18200, then 18210.
        /// </summary>
        static int nextPort = 18200;
        /// <summary>
        /// Token pairs the tests sign requests with; AliceToken is also the value the sign-in test
        /// expects to find saved.
        /// </summary>
        public const string AliceToken = "101-alicetoken0000000000000000000000000000";
        public const string AliceSecret = "alicesecret000000000000000000000000000000";
        public const string BobToken = "102-bobtoken000000000000000000000000000000";
        public const string BobSecret = "bobsecret00000000000000000000000000000000";

        public static Server Start()
        {
            // seed.json is resolved against the test assembly's folder rather than the current
            // directory, which tests replace per test.
            Server server = new Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"), nextPort);
            nextPort += 10;
            // Logging is off by default; a test may assign its own writer afterwards to count
            // requests.
            server.Log = TextWriter.Null;
            server.Start();
            // A host's position in this array is the index passed to server.Url, so order matters.
            string[] hosts = { "https://api.twitter.com/", "https://twitter.com/", "https://userstream.twitter.com/",
                "https://stream.twitter.com/", "https://upload.twitter.com/", "http://shorturl.example/", "http://labo.example/" };
            // The map is static and shared by every client in the process; the lock groups these
            // writes under one monitor.
            lock (oAuthLib.ServiceUrl.Map)
            {
                for (int i = 0; i < hosts.Length; i++)
                {
                    // Overwrites any mapping left by an earlier test, so the latest Start decides
                    // where every client goes.
                    oAuthLib.ServiceUrl.Map[hosts[i]] = server.Url(i);
                }
            }
            return server;
        }

        /// <summary>A Setting.xml in the working folder with alice signed in.</summary>
        public static Setting AliceSetting()
        {
            Setting s = new Setting();
            s.memberCollection = new[] { new Members { screen_name = "alice", token = AliceToken, tokensecret = AliceSecret } };
            s.membersIndex = 0;
            return s;
        }

        /// <summary>Posts to the service as another user, as that user's own client would.</summary>
        public static string Post(string token, string secret, string url, string data)
        {
            // Consumer key and secret are fixed; only the user token pair chooses who posts.
            oAuthLib.oAuthTwitter client = new oAuthLib.oAuthTwitter { ConsumerKey = "key", ConsumerSecret = "secret", Token = token, TokenSecret = secret };
            return client.oAuthWebRequest(oAuthLib.oAuthTwitter.Method.POST, url, data);
        }

        /// <summary>
        /// Replaces Setting.xml in the current folder; tests call it before starting the form so
        /// the form loads these settings.
        /// </summary>
        public static void Write(Setting s)
        {
            using (StreamWriter sw = new StreamWriter("Setting.xml"))
            {
                new System.Xml.Serialization.XmlSerializer(typeof(Setting)).Serialize(sw, s);
            }
        }

        public static Setting Read()
        {
            using (StreamReader sr = new StreamReader("Setting.xml"))
            {
                return (Setting)new System.Xml.Serialization.XmlSerializer(typeof(Setting)).Deserialize(sr);
            }
        }
    }
}
