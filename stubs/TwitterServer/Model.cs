// Stand-in for the service's servers (REST API, OAuth, streams, upload, URL shortener,
// version check, profile images, and mail), written for local runs and tests.
// This file holds the in-memory state and loads it from seed.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TwitterServer
{
    public class User
    {
        public long Id;
        public string Name, ScreenName, Token, Secret;
        public bool Protected;
        public DateTime CreatedAt;
        public readonly HashSet<long> Following = new HashSet<long>();
        public readonly HashSet<long> Blocking = new HashSet<long>();
        public readonly HashSet<long> Favorites = new HashSet<long>();
    }

    public class Status
    {
        public long Id;
        public User User;
        public string Text, Source;
        public DateTime CreatedAt;
        public long? InReplyToId;
        public User InReplyToUser;
        public Status RetweetOf;
    }

    public class DirectMessage
    {
        public long Id;
        public User Sender, Recipient;
        public string Text;
        public DateTime CreatedAt;
    }

    public class TwList
    {
        public long Id;
        public User Owner;
        public string Slug, Name;
        public readonly List<User> Members = new List<User>();
    }

    public class PopLogin
    {
        public string UserName;
        public DateTime Time;
    }

    public class MailRecord
    {
        public string From, To, Subject, Body;
        public DateTime Time;
    }

    /// <summary>Everything the server knows. Callers lock on it while they read or change it.</summary>
    public class State
    {
        public readonly List<User> Users = new List<User>();
        public readonly List<Status> Statuses = new List<Status>();
        public readonly List<DirectMessage> Messages = new List<DirectMessage>();
        public readonly List<TwList> Lists = new List<TwList>();
        public readonly List<string> ShortUrls = new List<string>();
        public readonly List<byte[]> Media = new List<byte[]>();
        public string LatestVersion = "1.0.0.0";
        public long NextStatusId = 1;

        public User ByName(string screenName)
        {
            string name = screenName == null ? null : screenName.TrimStart('@');
            return Users.FirstOrDefault(u => string.Equals(u.ScreenName, name, StringComparison.OrdinalIgnoreCase));
        }

        public User ById(long id) { return Users.FirstOrDefault(u => u.Id == id); }
        public User ByToken(string token) { return token == null ? null : Users.FirstOrDefault(u => u.Token == token); }
        public Status StatusById(long id) { return Statuses.FirstOrDefault(s => s.Id == id); }

        public static State Load(string path)
        {
            JObject seed = JObject.Parse(File.ReadAllText(path));
            State st = new State();
            foreach (JObject u in Items(seed, "users"))
            {
                st.Users.Add(new User
                {
                    Id = (long)u["id"], Name = (string)u["name"], ScreenName = (string)u["screen_name"],
                    Protected = (bool?)u["protected"] ?? false, Token = (string)u["token"], Secret = (string)u["secret"],
                    CreatedAt = Time((string)u["created_at"])
                });
            }
            foreach (JArray f in Items(seed, "follows")) st.ByName((string)f[0]).Following.Add(st.ByName((string)f[1]).Id);
            foreach (JArray b in Items(seed, "blocks")) st.ByName((string)b[0]).Blocking.Add(st.ByName((string)b[1]).Id);
            foreach (JObject s in Items(seed, "statuses"))
            {
                Status status = new Status
                {
                    Id = (long)s["id"], User = st.ByName((string)s["user"]), Text = (string)s["text"],
                    Source = (string)s["source"] ?? "web", CreatedAt = Time((string)s["created_at"])
                };
                if (s["in_reply_to"] != null)
                {
                    Status target = st.StatusById((long)s["in_reply_to"]);
                    status.InReplyToId = target.Id;
                    status.InReplyToUser = target.User;
                }
                if (s["retweet_of"] != null)
                {
                    status.RetweetOf = st.StatusById((long)s["retweet_of"]);
                    status.Text = "RT @" + status.RetweetOf.User.ScreenName + ": " + status.RetweetOf.Text;
                }
                st.Statuses.Add(status);
            }
            foreach (JArray f in Items(seed, "favorites")) st.ByName((string)f[0]).Favorites.Add((long)f[1]);
            foreach (JObject l in Items(seed, "lists"))
            {
                TwList list = new TwList
                {
                    Id = (long)l["id"], Owner = st.ByName((string)l["owner"]), Slug = (string)l["slug"], Name = (string)l["name"]
                };
                foreach (JToken m in l["members"]) list.Members.Add(st.ByName((string)m));
                st.Lists.Add(list);
            }
            foreach (JObject m in Items(seed, "direct_messages"))
            {
                st.Messages.Add(new DirectMessage
                {
                    Id = (long)m["id"], Sender = st.ByName((string)m["sender"]), Recipient = st.ByName((string)m["recipient"]),
                    Text = (string)m["text"], CreatedAt = Time((string)m["created_at"])
                });
            }
            st.LatestVersion = (string)seed["latest_version"] ?? st.LatestVersion;
            // New statuses get ids counting up by one from the highest seeded id (0 + 1 = 1 when
            // there are none), unlike the real service, whose ids are not consecutive.
            st.NextStatusId = st.Statuses.Select(s => s.Id).DefaultIfEmpty(0).Max() + 1;
            return st;
        }

        static IEnumerable<JToken> Items(JObject seed, string key)
        {
            return seed[key] ?? new JArray();
        }

        static DateTime Time(string iso)
        {
            return DateTime.Parse(iso, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }
}
