// Stand-in for the service's servers (REST API, OAuth, streams, upload, URL shortener,
// version check, profile images, and mail), written for local runs and tests.
// This file holds the server's life cycle, the HTTP plumbing, the sign-in pages, the URL
// shortener, the version check page and the pictures.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TwitterServer
{
    /// <summary>One HTTP request with its parameters (query, form and OAuth header merged) and its caller.</summary>
    public class Call
    {
        public HttpListenerContext Ctx;
        public string Method, Path, PathId, Token;
        public User Caller;
        public readonly Dictionary<string, string> Args = new Dictionary<string, string>();
        public readonly Dictionary<string, byte[]> Bytes = new Dictionary<string, byte[]>();

        public string Arg(string name)
        {
            string v;
            return Args.TryGetValue(name, out v) && v.Length > 0 ? v : null;
        }
    }

    public class Reply
    {
        public int Status = 200;
        public string Type, Location;
        public byte[] Body;

        public static Reply Text(string type, string text, int status = 200)
        {
            return new Reply { Status = status, Type = type + "; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };
        }

        public static Reply Json(JToken json, int status = 200)
        {
            return Text("application/json", json.ToString(Formatting.None), status);
        }
    }

    public class ApiError : Exception
    {
        public readonly int Status, Code;

        public ApiError(int status, int code, string message) : base(message)
        {
            Status = status;
            Code = code;
        }
    }

    public partial class Server : IDisposable
    {
        /// <summary>Port offsets from the base port, one per original host.</summary>
        public const int Api = 0, Web = 1, UserStream = 2, Stream = 3, Upload = 4, ShortUrl = 5, Labo = 6, Smtp = 7, Pop = 8;
        static readonly string[] PortNames = { "api", "web", "userstream", "stream", "upload", "shorturl", "labo" };

        public readonly int BasePort;
        /// <summary>Where each request and each mail is reported; tests may set TextWriter.Null.</summary>
        public TextWriter Log = Console.Out;
        readonly State state;
        readonly HttpListener listener = new HttpListener();
        readonly Random random = new Random();
        readonly Dictionary<string, Dictionary<long, string>> pinsByRequestToken = new Dictionary<string, Dictionary<long, string>>();
        readonly Dictionary<string, byte[]> icons = new Dictionary<string, byte[]>();
        volatile bool running;

        public Server(string seedPath, int basePort)
        {
            BasePort = basePort;
            state = State.Load(seedPath);
            InitRoutes();
        }

        /// <summary>The address of one port: Url(Server.Api) is "http://127.0.0.1:18081/" for base port 18081.</summary>
        public string Url(int offset) { return "http://127.0.0.1:" + (BasePort + offset) + "/"; }

        public void Start()
        {
            for (int i = Api; i <= Labo; i++) listener.Prefixes.Add(Url(i));
            listener.Start();
            running = true;
            StartMail();
            new Thread(AcceptLoop) { IsBackground = true, Name = "http" }.Start();
        }

        public void Stop()
        {
            if (!running) return;
            running = false;
            lock (state)
            {
                foreach (Subscriber s in subscribers) s.Lines.CompleteAdding();
            }
            StopMail();
            listener.Close();
        }

        public void Dispose() { Stop(); }

        // ---- read access for tests ----

        public List<Status> GetStatuses() { lock (state) return state.Statuses.OrderByDescending(s => s.Id).ToList(); }
        public List<User> GetUsers() { lock (state) return state.Users.ToList(); }
        public User FindUser(string screenName) { lock (state) return state.ByName(screenName); }
        public bool Follows(string who, string whom) { lock (state) return state.ByName(who).Following.Contains(state.ByName(whom).Id); }
        public List<DirectMessage> GetDirectMessages() { lock (state) return state.Messages.ToList(); }
        public List<string> GetShortUrls() { lock (state) return state.ShortUrls.ToList(); }
        public List<byte[]> GetMedia() { lock (state) return state.Media.ToList(); }

        // ---- HTTP plumbing ----

        void AcceptLoop()
        {
            while (running)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    continue;
                }
                // A thread per request: a stream keeps its thread for as long as it is open.
                new Thread(() => Handle(ctx)) { IsBackground = true }.Start();
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            Reply reply;
            try
            {
                Call c = Parse(ctx);
                int port = ctx.Request.LocalEndPoint.Port - BasePort;
                Say("[{0}] {1} {2} {3}", PortNames[port], c.Method, c.Path, c.Caller != null ? c.Caller.ScreenName : "-");
                switch (port)
                {
                    case Api: reply = ServeApi(c); break;
                    case Web: lock (state) reply = ServeOAuth(c); break;
                    case UserStream: reply = ServeUserStream(c); break;
                    case Stream: reply = ServeFilterStream(c); break;
                    case Upload: reply = ServeRest(c, "/1/"); break;
                    case ShortUrl: lock (state) reply = ServeShortUrl(c); break;
                    default: lock (state) reply = ServeLabo(c); break;
                }
            }
            catch (ApiError e)
            {
                reply = Reply.Json(new JObject { ["errors"] = new JArray(new JObject { ["code"] = e.Code, ["message"] = e.Message }) }, e.Status);
            }
            catch (Exception e)
            {
                Say("error: {0}", e);
                reply = Reply.Text("text/plain", "internal error: " + e.Message, 500);
            }
            if (reply == null) return; // a stream, already answered
            try
            {
                HttpListenerResponse resp = ctx.Response;
                resp.StatusCode = reply.Status;
                resp.ContentType = reply.Type;
                if (reply.Location != null) resp.AddHeader("Location", reply.Location);
                resp.ContentLength64 = reply.Body.Length;
                resp.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                resp.Close();
            }
            catch (Exception)
            {
                // The client has gone.
            }
        }

        Call Parse(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string raw = req.RawUrl;
            int q = raw.IndexOf('?');
            Call c = new Call { Ctx = ctx, Method = req.HttpMethod, Path = q < 0 ? raw : raw.Substring(0, q) };
            if (q >= 0) ParseForm(c, raw.Substring(q + 1));
            MemoryStream body = new MemoryStream();
            if (req.HasEntityBody) req.InputStream.CopyTo(body);
            string type = req.ContentType ?? "";
            Match boundary = Regex.Match(type, "boundary=\"?([^\";]+)\"?");
            if (type.StartsWith("multipart/form-data"))
            {
                if (!boundary.Success) throw new ApiError(400, 44, "multipart/form-data needs a boundary.");
                ParseMultipart(c, body.ToArray(), boundary.Groups[1].Value);
            }
            else ParseForm(c, Encoding.UTF8.GetString(body.ToArray()));
            // The picture upload sends its OAuth parameters in the Authorization header.
            foreach (Match m in Regex.Matches(req.Headers["Authorization"] ?? "", "(oauth_\\w+)=\"([^\"]*)\""))
            {
                if (!c.Args.ContainsKey(m.Groups[1].Value)) c.Args[m.Groups[1].Value] = Uri.UnescapeDataString(m.Groups[2].Value);
            }
            c.Token = c.Arg("oauth_token");
            // The caller is found from oauth_token alone. The stub checks no OAuth signature,
            // nonce or timestamp, unlike the real API, which rejects requests that are not
            // correctly signed.
            lock (state) c.Caller = state.ByToken(c.Token);
            return c;
        }

        /// <summary>Reads name=value pairs, percent-decoding each value to bytes (the picture) and to UTF-8 text.</summary>
        static void ParseForm(Call c, string form)
        {
            foreach (string pair in form.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string name = Encoding.UTF8.GetString(Unescape(eq < 0 ? pair : pair.Substring(0, eq)));
                c.Bytes[name] = Unescape(eq < 0 ? "" : pair.Substring(eq + 1));
                c.Args[name] = Encoding.UTF8.GetString(c.Bytes[name]);
            }
        }

        static byte[] Unescape(string s)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                int hex;
                if (s[i] == '+') bytes.Add(32);
                else if (s[i] == '%' && i + 2 < s.Length && int.TryParse(s.Substring(i + 1, 2), NumberStyles.HexNumber, null, out hex))
                {
                    bytes.Add((byte)hex);
                    i += 2;
                }
                else
                {
                    int length = char.IsHighSurrogate(s[i]) && i + 1 < s.Length ? 2 : 1;
                    bytes.AddRange(Encoding.UTF8.GetBytes(s.Substring(i, length)));
                    i += length - 1;
                }
            }
            return bytes.ToArray();
        }

        static void ParseMultipart(Call c, byte[] body, string boundary)
        {
            byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            // Looking for CRLF + delimiter everywhere, the first one is found by pretending the body starts with a CRLF.
            byte[] data = Encoding.ASCII.GetBytes("\r\n").Concat(body).ToArray();
            int pos = IndexOf(data, delimiter, 0);
            while (pos >= 0)
            {
                int start = pos + delimiter.Length + 2; // past the CRLF (or "--") that ends the delimiter line
                int headersEnd = IndexOf(data, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                int next = IndexOf(data, delimiter, start);
                if (headersEnd < 0 || next < 0 || headersEnd > next) break;
                Match name = Regex.Match(Encoding.UTF8.GetString(data, start, headersEnd - start), "name=\"([^\"]*)\"");
                if (name.Success)
                {
                    c.Bytes[name.Groups[1].Value] = data.Skip(headersEnd + 4).Take(next - headersEnd - 4).ToArray();
                    c.Args[name.Groups[1].Value] = Encoding.UTF8.GetString(c.Bytes[name.Groups[1].Value]);
                }
                pos = next;
            }
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }

        void Say(string format, params object[] args)
        {
            lock (Log) Log.WriteLine(format, args);
        }

        static User RequireCaller(Call c)
        {
            if (c.Caller == null) throw new ApiError(401, 89, "Invalid or expired token.");
            return c.Caller;
        }

        static Reply NotFound(Call c) { return Reply.Text("text/plain", "Not found: " + c.Path, 404); }

        static Reply Html(string title, string body)
        {
            return Reply.Text("text/html", "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body><h1>"
                + title + "</h1>" + body + "</body></html>");
        }

        // ---- sign-in (twitter.com), called with the state locked ----

        Reply ServeOAuth(Call c)
        {
            Dictionary<long, string> pins = null;
            bool known = c.Token != null && pinsByRequestToken.TryGetValue(c.Token, out pins);
            if (c.Path == "/oauth/request_token")
            {
                // Any request gets a request token here, with no consumer key or signature
                // checked. The real endpoint answers only a request signed with a registered
                // consumer key.
                string token = "req-" + RandomHex(16);
                pinsByRequestToken[token] = new Dictionary<long, string>();
                return Reply.Text("text/plain", "oauth_token=" + token + "&oauth_token_secret=" + RandomHex(20) + "&oauth_callback_confirmed=true");
            }
            if (c.Path == "/oauth/authorize")
            {
                if (!known) return Html("Sign in", "<p>Unknown or used request token. Ask for a new one at /oauth/request_token.</p>");
                // Choosing a user's link signs in as that user with no password. The real
                // authorize page asks for the account's credentials before it shows a PIN.
                User user = state.ByName(c.Arg("user"));
                if (user != null)
                {
                    // One PIN per request token and user, kept until the token is exchanged.
                    if (!pins.ContainsKey(user.Id)) pins[user.Id] = random.Next(1000000, 10000000).ToString();
                    return Html("Sign in", "<p>Signed in as @" + WebUtility.HtmlEncode(user.ScreenName)
                        + ". Type this PIN into the application:</p><h2 id=\"pin\">" + pins[user.Id] + "</h2>");
                }
                StringBuilder links = new StringBuilder("<p>Sign in to authorize the application as:</p><ul>");
                foreach (User u in state.Users)
                {
                    links.AppendFormat("<li><a href=\"/oauth/authorize?oauth_token={0}&amp;user={1}\">{2} (@{1})</a></li>",
                        Uri.EscapeDataString(c.Token), WebUtility.HtmlEncode(u.ScreenName), WebUtility.HtmlEncode(u.Name));
                }
                return Html("Sign in", links + "</ul>");
            }
            if (c.Path == "/oauth/access_token")
            {
                User user = known ? state.Users.FirstOrDefault(u => pins.ContainsKey(u.Id) && pins[u.Id] == c.Arg("oauth_verifier")) : null;
                if (user == null) return Reply.Text("text/plain", "Invalid request token or oauth_verifier.", 401);
                pinsByRequestToken.Remove(c.Token);
                return Reply.Text("text/plain", "oauth_token=" + user.Token + "&oauth_token_secret=" + user.Secret
                    + "&user_id=" + user.Id + "&screen_name=" + user.ScreenName);
            }
            return NotFound(c);
        }

        string RandomHex(int length)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < length; i++) sb.Append(random.Next(16).ToString("x"));
            return sb.ToString();
        }

        // ---- URL shortener and version check, called with the state locked ----

        Reply ServeShortUrl(Call c)
        {
            Uri uri;
            int n;
            Match link = Regex.Match(c.Path, "^/s/(\\d+)$");
            if (c.Path == "/x/getsurl.php")
            {
                if (!Uri.TryCreate(c.Arg("url") ?? "", UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                {
                    return Reply.Text("text/plain", "ERROR");
                }
                if (!state.ShortUrls.Contains(uri.AbsoluteUri)) state.ShortUrls.Add(uri.AbsoluteUri);
                return Reply.Text("text/plain", Url(ShortUrl) + "s/" + (state.ShortUrls.IndexOf(uri.AbsoluteUri) + 1));
            }
            if (link.Success && int.TryParse(link.Groups[1].Value, out n) && n >= 1 && n <= state.ShortUrls.Count)
            {
                Reply moved = Reply.Text("text/plain", "Moved to " + state.ShortUrls[n - 1], 301);
                moved.Location = state.ShortUrls[n - 1];
                return moved;
            }
            return NotFound(c);
        }

        Reply ServeLabo(Call c)
        {
            if (c.Path == "/checkver/" && c.Method == "POST") return Reply.Text("text/plain", state.LatestVersion);
            return Html("labo.example (stand-in)", "<p>Latest version of the client: " + state.LatestVersion + "</p><p>You asked for "
                + WebUtility.HtmlEncode(c.Ctx.Request.RawUrl) + "</p>");
        }

        // ---- profile images and uploaded pictures (api port), called with the state locked ----

        Reply ServeIcon(Match m)
        {
            User user = state.ByName(m.Groups[1].Value);
            if (user == null) throw new ApiError(404, 34, "Sorry, that page does not exist");
            int size = m.Groups[2].Value == "mini" ? 24 : m.Groups[2].Value == "bigger" ? 73 : 48;
            string key = user.ScreenName + "_" + size;
            // The profile image is a drawn square with the initial, not a picture uploaded by the
            // user as on the real service. It is drawn once per name and size and then served from
            // the icons table.
            if (!icons.ContainsKey(key)) icons[key] = DrawIcon(user.ScreenName, size);
            return new Reply { Type = "image/png", Body = icons[key] };
        }

        /// <summary>A square in a colour made from the name, with the name's initial on it.</summary>
        static byte[] DrawIcon(string name, int size)
        {
            int hash = name.Aggregate(17, (h, ch) => h * 31 + ch) & 0xFFFFFF;
            Color back = Color.FromArgb(60 + (hash >> 16) % 150, 60 + (hash >> 8 & 0xFF) % 150, 60 + (hash & 0xFF) % 150);
            using (Bitmap bmp = new Bitmap(size, size))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, size / 2f, FontStyle.Bold, GraphicsUnit.Pixel))
            using (StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            using (MemoryStream png = new MemoryStream())
            {
                g.Clear(back);
                g.DrawString(name.Substring(0, 1).ToUpperInvariant(), font, Brushes.White, new RectangleF(0, 0, size, size), center);
                bmp.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }

        Reply ServeMedia(int index)
        {
            if (index < 1 || index > state.Media.Count) throw new ApiError(404, 34, "Sorry, that page does not exist");
            byte[] data = state.Media[index - 1];
            string type = data.Length > 3 && data[0] == 0x89 && data[1] == 'P' ? "image/png" : data.Length > 3 && data[0] == 'G' ? "image/gif" : "image/jpeg";
            return new Reply { Type = type, Body = data };
        }
    }
}
