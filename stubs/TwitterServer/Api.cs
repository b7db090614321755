// Stand-in for the service's servers (REST API, OAuth, streams, upload, URL shortener,
// version check, profile images, and mail), written for local runs and tests.
// This file answers the REST API v1.1 (api.twitter.com) and the picture upload.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace TwitterServer
{
    public partial class Server
    {
        delegate JToken Handler(Call c);

        const int RateLimit = 180;
        Dictionary<string, Handler> gets, posts;
        readonly Dictionary<string, int> hits = new Dictionary<string, int>();
        DateTime windowStart = DateTime.UtcNow;

        void InitRoutes()
        {
            gets = new Dictionary<string, Handler>
            {
                { "statuses/home_timeline", c => Page(c, s => InHome(c.Caller, s)) },
                { "statuses/mentions_timeline", c => Page(c, s => Mentions(c.Caller, s)) },
                { "statuses/user_timeline", UserTimeline },
                { "statuses/retweeted_by_me", c => Page(c, s => s.RetweetOf != null && s.User == c.Caller) },
                { "statuses/retweets_of_me", c => Page(c, s => s.User == c.Caller && state.Statuses.Any(r => r.RetweetOf == s)) },
                { "statuses/retweeted_to_me", c => Page(c, s => s.RetweetOf != null && c.Caller.Following.Contains(s.User.Id)) },
                { "statuses/show", c => StatusJson(FindStatus(c), c.Caller) },
                { "favorites/list", c => { User u = TargetUser(c, true); return Page(c, s => u.Favorites.Contains(s.Id)); } },
                { "lists/statuses", c => { TwList l = FindList(c); return Page(c, s => l.Members.Contains(s.User)); } },
                { "lists/list", ListsOf },
                { "search/tweets", Search },
                { "followers/list", c => { User u = TargetUser(c, true); return UserPage(state.Users.Where(f => f.Following.Contains(u.Id))); } },
                { "friends/list", c => { User u = TargetUser(c, true); return UserPage(state.Users.Where(f => u.Following.Contains(f.Id))); } },
                { "blocks/list", c => UserPage(state.Users.Where(b => c.Caller.Blocking.Contains(b.Id))) },
                { "direct_messages", c => Messages(c, m => m.Recipient == c.Caller) },
                { "direct_messages/sent", c => Messages(c, m => m.Sender == c.Caller) },
                { "users/show", c => UserJson(TargetUser(c, false), true) },
                { "friendships/show", Relationship },
                { "application/rate_limit_status", RateLimits },
            };
            posts = new Dictionary<string, Handler>
            {
                { "statuses/update", Update },
                { "statuses/update_with_media", UpdateWithMedia },
                { "statuses/destroy", Destroy },
                { "statuses/retweet", Retweet },
                { "favorites/create", c => { Status s = FindStatus(c); c.Caller.Favorites.Add(s.Id); return StatusJson(s, c.Caller); } },
                { "favorites/destroy", c => { Status s = FindStatus(c); c.Caller.Favorites.Remove(s.Id); return StatusJson(s, c.Caller); } },
                { "blocks/create", Block },
                { "blocks/destroy", c => { User u = TargetUser(c, false); c.Caller.Blocking.Remove(u.Id); return UserJson(u, true); } },
                { "friendships/create", Follow },
                { "friendships/destroy", c => { User u = TargetUser(c, false); c.Caller.Following.Remove(u.Id); return UserJson(u, true); } },
            };
        }

        Reply ServeApi(Call c)
        {
            Match icon = Regex.Match(c.Path, "^/profile_images/(\\w+)_(normal|mini|bigger)\\.png$");
            Match media = Regex.Match(c.Path, "^/media/(\\d+)\\.jpg$");
            if (icon.Success) lock (state) return ServeIcon(icon);
            if (media.Success) lock (state) return ServeMedia(int.Parse(media.Groups[1].Value));
            return ServeRest(c, "/1.1/");
        }

        /// <summary>Answers /1.1/NAME.json on the api port, and /1/statuses/update_with_media.json on the upload port.</summary>
        Reply ServeRest(Call c, string prefix)
        {
            bool json = c.Path.StartsWith(prefix) && c.Path.EndsWith(".json");
            string route = json ? c.Path.Substring(prefix.Length, c.Path.Length - prefix.Length - 5) : "";
            Match withId = Regex.Match(route, "^(statuses/destroy|statuses/retweet|statuses/show|users/show)/(\\w+)$");
            if (withId.Success)
            {
                route = withId.Groups[1].Value;
                c.PathId = withId.Groups[2].Value;
            }
            if (prefix == "/1/" && route != "statuses/update_with_media") route = "";
            Handler handler;
            if (!(c.Method == "POST" ? posts : gets).TryGetValue(route, out handler))
            {
                if (!(c.Method == "POST" ? gets : posts).ContainsKey(route)) throw new ApiError(404, 34, "Sorry, that page does not exist");
                throw new ApiError(405, 86, "This method requires a " + (c.Method == "POST" ? "GET" : "POST") + ".");
            }
            RequireCaller(c);
            lock (state)
            {
                CountHit(c.Token, route);
                return Reply.Json(handler(c));
            }
        }

        // ---- who sees what ----

        static bool CanSee(User viewer, Status s)
        {
            return !s.User.Protected || s.User == viewer || viewer.Following.Contains(s.User.Id);
        }

        static bool InHome(User viewer, Status s)
        {
            return s.User == viewer || viewer.Following.Contains(s.User.Id);
        }

        static bool Mentions(User viewer, Status s)
        {
            return Regex.IsMatch(s.Text, "@" + Regex.Escape(viewer.ScreenName) + "(?!\\w)", RegexOptions.IgnoreCase) && !viewer.Blocking.Contains(s.User.Id);
        }

        // ---- reading ----

        static long Long(Call c, string name)
        {
            long v;
            return long.TryParse(c.Arg(name), out v) ? v : 0;
        }

        static int PageSize(Call c, int fallback)
        {
            int n;
            // Every route clamps the page size to 1 through 200, so a search asking for count=150
            // gets up to 150 statuses here, while the real search/tweets endpoint caps count at
            // 100.
            return int.TryParse(c.Arg("count") ?? c.Arg("per_page") ?? c.Arg("rpp"), out n) ? Math.Max(1, Math.Min(200, n)) : fallback;
        }

        /// <summary>Statuses the caller may see that pass the filter, newest first, within since_id and max_id (inclusive).</summary>
        List<Status> Select(Call c, Func<Status, bool> filter)
        {
            long since = Long(c, "since_id"), max = Long(c, "max_id");
            return state.Statuses.Where(s => s.Id > since && (max == 0 || s.Id <= max) && CanSee(c.Caller, s) && filter(s))
                .OrderByDescending(s => s.Id).ToList();
        }

        JArray Page(Call c, Func<Status, bool> filter)
        {
            return new JArray(Select(c, filter).Take(PageSize(c, 20)).Select(s => StatusJson(s, c.Caller)));
        }

        JToken UserTimeline(Call c)
        {
            User u = TargetUser(c, true);
            bool withRetweets = !new[] { "false", "f", "0" }.Contains((c.Arg("include_rts") ?? "").ToLowerInvariant());
            return Page(c, s => s.User == u && (withRetweets || s.RetweetOf == null));
        }

        JToken Search(Call c)
        {
            Stopwatch watch = Stopwatch.StartNew();
            string q = c.Arg("q");
            if (q == null) throw new ApiError(400, 25, "Query parameters are missing.");
            string[] terms = q.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Each space-separated word must appear in the text as a plain case-insensitive
            // substring, so quoted phrases, OR, from: and other search operators are matched
            // literally here, unlike the real search.
            List<Status> found = Select(c, s => terms.All(t => s.Text.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0));
            int count = PageSize(c, 15);
            List<Status> page = found.Take(count).ToList();
            JObject meta = new JObject
            {
                ["max_id"] = page.Count > 0 ? page[0].Id : 0, ["since_id"] = Long(c, "since_id"), ["count"] = count, ["query"] = Uri.EscapeDataString(q),
            };
            JObject result = new JObject { ["statuses"] = new JArray(page.Select(s => StatusJson(s, c.Caller))), ["search_metadata"] = meta };
            if (found.Count > count)
            {
                string next = "?max_id=" + (page[count - 1].Id - 1) + "&q=" + Uri.EscapeDataString(q) + "&count=" + count;
                result["next_page"] = next;
                meta["next_results"] = next;
            }
            meta["completed_in"] = watch.Elapsed.TotalSeconds;
            return result;
        }

        TwList FindList(Call c)
        {
            long id = Long(c, "list_id");
            User owner = state.ByName(c.Arg("owner_screen_name")) ?? state.ById(Long(c, "owner_id"));
            TwList list = state.Lists.FirstOrDefault(l => l.Id == id || (l.Owner == owner && l.Slug == c.Arg("slug")));
            if (list == null) throw new ApiError(404, 34, "Sorry, that page does not exist");
            return list;
        }

        JToken ListsOf(Call c)
        {
            User u = TargetUser(c, true);
            // Every list is reported with mode public here, while the real API reports private for
            // private lists.
            return new JArray(state.Lists.Where(l => l.Owner == u || l.Members.Contains(u)).Select(l => new JObject
            {
                ["id"] = l.Id, ["id_str"] = l.Id.ToString(), ["slug"] = l.Slug, ["name"] = l.Name,
                ["full_name"] = "@" + l.Owner.ScreenName + "/" + l.Slug, ["uri"] = "/" + l.Owner.ScreenName + "/" + l.Slug,
                ["mode"] = "public", ["member_count"] = l.Members.Count, ["user"] = UserJson(l.Owner, false),
            }));
        }

        JToken Messages(Call c, Func<DirectMessage, bool> filter)
        {
            long since = Long(c, "since_id"), max = Long(c, "max_id");
            return new JArray(state.Messages.Where(m => m.Id > since && (max == 0 || m.Id <= max) && filter(m))
                .OrderByDescending(m => m.Id).Take(PageSize(c, 20)).Select(m => new JObject
                {
                    ["id"] = m.Id, ["id_str"] = m.Id.ToString(), ["text"] = m.Text, ["created_at"] = Date(m.CreatedAt),
                    ["sender_id"] = m.Sender.Id, ["sender_screen_name"] = m.Sender.ScreenName, ["sender"] = UserJson(m.Sender, false),
                    ["recipient_id"] = m.Recipient.Id, ["recipient_screen_name"] = m.Recipient.ScreenName, ["recipient"] = UserJson(m.Recipient, false),
                }));
        }

        /// <summary>All the users in one page; the cursor is accepted and the answer never has a next page.</summary>
        JObject UserPage(IEnumerable<User> users)
        {
            return new JObject
            {
                ["users"] = new JArray(users.OrderBy(u => u.Id).Select(u => UserJson(u, true))),
                ["next_cursor"] = 0, ["next_cursor_str"] = "0", ["previous_cursor"] = 0, ["previous_cursor_str"] = "0",
            };
        }

        JToken Relationship(Call c)
        {
            User source = state.ByName(c.Arg("source_screen_name")) ?? state.ById(Long(c, "source_id")) ?? c.Caller;
            User target = state.ByName(c.Arg("target_screen_name")) ?? state.ById(Long(c, "target_id"));
            if (target == null) throw new ApiError(404, 50, "User not found.");
            bool sourceFollows = source.Following.Contains(target.Id), targetFollows = target.Following.Contains(source.Id);
            JObject src = new JObject
            {
                ["id"] = source.Id, ["id_str"] = source.Id.ToString(), ["screen_name"] = source.ScreenName,
                ["following"] = sourceFollows, ["followed_by"] = targetFollows, ["blocking"] = source.Blocking.Contains(target.Id),
            };
            JObject tgt = new JObject
            {
                ["id"] = target.Id, ["id_str"] = target.Id.ToString(), ["screen_name"] = target.ScreenName,
                ["following"] = targetFollows, ["followed_by"] = sourceFollows,
            };
            return new JObject { ["relationship"] = new JObject { ["source"] = src, ["target"] = tgt } };
        }

        void CountHit(string token, string route)
        {
            // Calls are only counted, and nothing here refuses a call once its count passes
            // RateLimit, whereas the real API answers HTTP 429 with error code 88 when a window's
            // limit is spent. One shared window clears the counts of every token and route
            // together.
            if (DateTime.UtcNow - windowStart > TimeSpan.FromMinutes(15))
            {
                hits.Clear();
                windowStart = DateTime.UtcNow;
            }
            int n;
            hits.TryGetValue(token + " " + route, out n);
            hits[token + " " + route] = n + 1;
        }

        /// <summary>Each GET route with how many calls this token has left in the current 15-minute window.</summary>
        JToken RateLimits(Call c)
        {
            long reset = (long)(windowStart.AddMinutes(15) - new DateTime(1970, 1, 1)).TotalSeconds;
            JObject resources = new JObject();
            foreach (string route in gets.Keys.OrderBy(r => r))
            {
                int used;
                hits.TryGetValue(c.Token + " " + route, out used);
                string family = route.Split('/')[0];
                if (resources[family] == null) resources[family] = new JObject();
                // Every GET route reports the same limit of 180, and POST routes are not listed at
                // all, while the real API gives different endpoints different limits.
                resources[family]["/" + route] = new JObject { ["limit"] = RateLimit, ["remaining"] = Math.Max(0, RateLimit - used), ["reset"] = reset };
            }
            return new JObject { ["rate_limit_context"] = new JObject { ["access_token"] = c.Token }, ["resources"] = resources };
        }

        // ---- lookups ----

        Status FindStatus(Call c)
        {
            long id;
            Status s = long.TryParse(c.Arg("id") ?? c.PathId, out id) ? state.StatusById(id) : null;
            if (s == null || !CanSee(c.Caller, s)) throw new ApiError(404, 144, "No status found with that ID.");
            return s;
        }

        /// <summary>The user named by screen_name, user_id, id (a number or a screen name) or the path; else the caller, if allowed.</summary>
        User TargetUser(Call c, bool callerByDefault)
        {
            string name = c.Arg("screen_name"), id = c.Arg("user_id") ?? c.Arg("id") ?? c.PathId;
            long number;
            User u = name != null ? state.ByName(name)
                : id != null ? (long.TryParse(id, out number) ? state.ById(number) : null) ?? state.ByName(id)
                : callerByDefault ? c.Caller : null;
            if (u == null) throw new ApiError(404, 50, "User not found.");
            return u;
        }

        // ---- changing ----

        JToken Update(Call c)
        {
            string text = c.Arg("status");
            if (text == null) throw new ApiError(400, 38, "status parameter is missing.");
            // Length is counted in UTF-16 code units with links at full length, and a repeated
            // identical status is accepted; the real API counts each link at a fixed shortened
            // length and refuses duplicates with error code 187.
            if (text.Length > 140) throw new ApiError(403, 186, "Status is over 140 characters.");
            return StatusJson(Post(c.Caller, text, state.StatusById(Long(c, "in_reply_to_status_id")), null), c.Caller);
        }

        JToken UpdateWithMedia(Call c)
        {
            byte[] picture;
            if ((!c.Bytes.TryGetValue("media[]", out picture) && !c.Bytes.TryGetValue("media", out picture)) || picture.Length == 0)
            {
                throw new ApiError(400, 44, "media parameter is missing.");
            }
            string text = c.Arg("status") ?? "";
            if (text.Length > 140) throw new ApiError(403, 186, "Status is over 140 characters.");
            state.Media.Add(picture);
            return StatusJson(Post(c.Caller, (text + " " + Url(Api) + "media/" + state.Media.Count + ".jpg").Trim(), null, null), c.Caller);
        }

        JToken Destroy(Call c)
        {
            Status s = FindStatus(c);
            if (s.User != c.Caller) throw new ApiError(403, 183, "You may not delete another user's status.");
            state.Statuses.Remove(s);
            PublishDelete(s);
            return StatusJson(s, c.Caller);
        }

        JToken Retweet(Call c)
        {
            Status original = FindStatus(c);
            original = original.RetweetOf ?? original;
            if (original.User == c.Caller || original.User.Protected) throw new ApiError(403, 328, "This status cannot be retweeted.");
            if (state.Statuses.Any(s => s.User == c.Caller && s.RetweetOf == original)) throw new ApiError(403, 327, "You have already retweeted this Tweet.");
            return StatusJson(Post(c.Caller, "RT @" + original.User.ScreenName + ": " + original.Text, null, original), c.Caller);
        }

        JToken Block(Call c)
        {
            User u = TargetUser(c, false);
            if (u == c.Caller) throw new ApiError(403, 271, "You can't block yourself.");
            c.Caller.Blocking.Add(u.Id);
            c.Caller.Following.Remove(u.Id);
            u.Following.Remove(c.Caller.Id);
            return UserJson(u, true);
        }

        JToken Follow(Call c)
        {
            User u = TargetUser(c, false);
            if (u.Blocking.Contains(c.Caller.Id)) throw new ApiError(403, 162, "You have been blocked from following this account.");
            // A protected target is followed at once here, whereas the real API leaves a pending
            // follow request until the protected user accepts it.
            if (u != c.Caller) c.Caller.Following.Add(u.Id);
            return UserJson(u, true);
        }

        Status Post(User author, string text, Status reply, Status retweetOf)
        {
            // Every new status gets this one fixed source, whereas the real API names the
            // application that posted it.
            Status s = new Status
            {
                Id = state.NextStatusId++, User = author, Text = text, CreatedAt = DateTime.UtcNow, RetweetOf = retweetOf,
                Source = "<a href=\"http://example/\" rel=\"nofollow\">client</a>",
                InReplyToId = reply != null ? reply.Id : (long?)null, InReplyToUser = reply != null ? reply.User : null,
            };
            state.Statuses.Add(s);
            Publish(s);
            return s;
        }

        // ---- shapes ----

        static string Date(DateTime utc)
        {
            return utc.ToString("ddd MMM dd HH:mm:ss '+0000' yyyy", CultureInfo.InvariantCulture);
        }

        static string IdString(long? id)
        {
            return id.HasValue ? id.ToString() : null;
        }

        JObject StatusJson(Status s, User viewer)
        {
            Status original = s.RetweetOf ?? s;
            JObject o = new JObject
            {
                ["created_at"] = Date(s.CreatedAt), ["id"] = s.Id, ["id_str"] = s.Id.ToString(), ["text"] = s.Text, ["source"] = s.Source,
                ["truncated"] = false, ["in_reply_to_status_id"] = s.InReplyToId, ["in_reply_to_status_id_str"] = IdString(s.InReplyToId),
                ["in_reply_to_user_id"] = s.InReplyToUser != null ? s.InReplyToUser.Id : (long?)null,
                ["in_reply_to_screen_name"] = s.InReplyToUser != null ? s.InReplyToUser.ScreenName : null,
                ["user"] = UserJson(s.User, false), ["entities"] = Entities(s.Text),
                ["retweet_count"] = state.Statuses.Count(r => r.RetweetOf == original), ["favorited"] = viewer.Favorites.Contains(s.Id),
                ["retweeted"] = state.Statuses.Any(r => r.User == viewer && r.RetweetOf == original),
            };
            if (s.RetweetOf != null) o["retweeted_status"] = StatusJson(s.RetweetOf, viewer);
            return o;
        }

        JObject UserJson(User u, bool withStatus)
        {
            JObject o = new JObject
            {
                ["id"] = u.Id, ["id_str"] = u.Id.ToString(), ["name"] = u.Name, ["screen_name"] = u.ScreenName,
                ["created_at"] = Date(u.CreatedAt), ["protected"] = u.Protected,
                ["profile_image_url"] = Url(Api) + "profile_images/" + u.ScreenName + "_normal.png",
                ["followers_count"] = state.Users.Count(f => f.Following.Contains(u.Id)), ["friends_count"] = u.Following.Count,
                ["statuses_count"] = state.Statuses.Count(s => s.User == u), ["favourites_count"] = u.Favorites.Count,
            };
            Status latest = state.Statuses.Where(s => s.User == u).OrderByDescending(s => s.Id).FirstOrDefault();
            if (withStatus && latest != null)
            {
                o["status"] = new JObject
                {
                    ["created_at"] = Date(latest.CreatedAt), ["id"] = latest.Id, ["id_str"] = latest.Id.ToString(), ["text"] = latest.Text,
                    ["source"] = latest.Source, ["in_reply_to_status_id"] = latest.InReplyToId,
                    ["in_reply_to_status_id_str"] = IdString(latest.InReplyToId),
                };
            }
            return o;
        }

        /// <summary>URLs (short links expanded from the shortener), #hashtags and @mentions of known users, with their places in the text.</summary>
        JObject Entities(string text)
        {
            JArray urls = new JArray(), tags = new JArray(), mentions = new JArray();
            foreach (Match m in Regex.Matches(text, "https?://\\S+"))
            {
                Match link = Regex.Match(m.Value, "^" + Regex.Escape(Url(ShortUrl)) + "s/(\\d+)$");
                int n = link.Success ? int.Parse(link.Groups[1].Value) : 0;
                string expanded = n >= 1 && n <= state.ShortUrls.Count ? state.ShortUrls[n - 1] : m.Value;
                urls.Add(new JObject
                {
                    ["url"] = m.Value, ["expanded_url"] = expanded, ["display_url"] = Regex.Replace(expanded, "^https?://", ""),
                    ["indices"] = Indices(m),
                });
            }
            foreach (Match m in Regex.Matches(text, "(?<![\\w/])#(\\w+)"))
            {
                tags.Add(new JObject { ["text"] = m.Groups[1].Value, ["indices"] = Indices(m) });
            }
            foreach (Match m in Regex.Matches(text, "(?<!\\w)@(\\w+)"))
            {
                User u = state.ByName(m.Groups[1].Value);
                if (u == null) continue;
                mentions.Add(new JObject
                {
                    ["id"] = u.Id, ["id_str"] = u.Id.ToString(), ["screen_name"] = u.ScreenName, ["name"] = u.Name, ["indices"] = Indices(m),
                });
            }
            return new JObject { ["urls"] = urls, ["hashtags"] = tags, ["user_mentions"] = mentions };
        }

        static JArray Indices(Match m)
        {
            // Offsets here are UTF-16 code units, while the real API counts Unicode code points,
            // so text with characters outside the Basic Multilingual Plane, such as many emoji,
            // gets larger indices here than the real API gives.
            return new JArray(m.Index, m.Index + m.Length);
        }
    }
}
