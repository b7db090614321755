// Stand-in for the service's servers (REST API, OAuth, streams, upload, URL shortener,
// version check, profile images, and mail), written for local runs and tests.
// This file serves the user stream (userstream.twitter.com) and the filter stream
// (stream.twitter.com): chunked responses kept open, one JSON object per line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TwitterServer
{
    public partial class Server
    {
        class Subscriber
        {
            public User Caller;
            public Func<Status, bool> Wants;
            public bool Deletes;
            public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();
        }

        readonly List<Subscriber> subscribers = new List<Subscriber>();

        /// <summary>How many streams are open now, so a test can wait for the client to connect.</summary>
        public int OpenStreams
        {
            get { lock (state) return subscribers.Count; }
        }

        /// <summary>Called with the state locked, right after a status is added.</summary>
        void Publish(Status s)
        {
            foreach (Subscriber sub in subscribers.Where(x => x.Wants(s)))
            {
                sub.Lines.Add(StatusJson(s, sub.Caller).ToString(Formatting.None));
            }
        }

        /// <summary>Called with the state locked, right after a status is removed.</summary>
        void PublishDelete(Status s)
        {
            JObject status = new JObject { ["id"] = s.Id, ["id_str"] = s.Id.ToString(), ["user_id"] = s.User.Id, ["user_id_str"] = s.User.Id.ToString() };
            string notice = new JObject { ["delete"] = new JObject { ["status"] = status } }.ToString(Formatting.None);
            foreach (Subscriber sub in subscribers.Where(x => x.Deletes && x.Wants(s))) sub.Lines.Add(notice);
        }

        /// <summary>GET /1.1/user.json: new statuses for the caller's home or mentioning the caller, and delete notices.</summary>
        Reply ServeUserStream(Call c)
        {
            if (c.Path != "/1.1/user.json") return NotFound(c);
            User me = RequireCaller(c);
            string friends;
            lock (state) friends = new JObject { ["friends"] = new JArray(me.Following.OrderBy(id => id)) }.ToString(Formatting.None);
            RunStream(c, new Subscriber { Caller = me, Deletes = true, Wants = s => InHome(me, s) || Mentions(me, s) }, friends);
            return null;
        }

        /// <summary>POST /1/statuses/filter.json: new statuses with a tracked phrase (all its words, any case) or by a followed user id.</summary>
        Reply ServeFilterStream(Call c)
        {
            if (c.Path != "/1/statuses/filter.json" && c.Path != "/1.1/statuses/filter.json") return NotFound(c);
            User me = RequireCaller(c);
            List<string[]> phrases = (c.Arg("track") ?? "").Split(',').Select(p => p.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(words => words.Length > 0).ToList();
            HashSet<long> follow = new HashSet<long>();
            foreach (string id in (c.Arg("follow") ?? "").Split(','))
            {
                long n;
                if (long.TryParse(id.Trim(), out n)) follow.Add(n);
            }
            if (phrases.Count == 0 && follow.Count == 0) return Reply.Text("text/plain", "Parameter track or follow is required.", 406);
            Func<Status, bool> wants = s => CanSee(me, s) && (follow.Contains(s.User.Id)
                || phrases.Any(words => words.All(w => s.Text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0)));
            RunStream(c, new Subscriber { Caller = me, Wants = wants }, "");
            return null;
        }

        void RunStream(Call c, Subscriber sub, string firstLine)
        {
            HttpListenerResponse resp = c.Ctx.Response;
            resp.StatusCode = 200;
            resp.ContentType = "application/json";
            resp.SendChunked = true;
            lock (state) subscribers.Add(sub);
            try
            {
                // The first line sends the headers at once, so the client's request returns.
                string line = firstLine;
                while (running)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
                    resp.OutputStream.Write(bytes, 0, bytes.Length);
                    resp.OutputStream.Flush();
                    // A blank line every 5 seconds keeps the connection alive and finds a client that has gone.
                    if (!sub.Lines.TryTake(out line, 5000)) line = "";
                }
            }
            catch (Exception)
            {
                // The client closed the connection.
            }
            finally
            {
                lock (state) subscribers.Remove(sub);
                try
                {
                    resp.Abort();
                }
                catch (Exception)
                {
                }
                Say("[stream] closed for {0}", sub.Caller.ScreenName);
            }
        }
    }
}
