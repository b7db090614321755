/*
 * Fetches one page of posts, users or direct messages from the Twitter REST API v1.1 and loads
 * them into DataTables shown in C1FlexGrid grids, for the home timeline, mentions or a search tab.
 * updateTimeLine first drops duplicate requests by a key kept in tokenDic. It then waits for
 * accessFlg through takeAccessFlg, so only one fetch at a time reaches the API client. It builds
 * the URL and query from the request type and the current tab's saved search state (curst), and
 * sends a signed GET through otw with retries. A parser branch, chosen by type and search kind,
 * turns the JSON into rows created through Invoke, and every exit releases the key and, if held,
 * the flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Data;
using System.Threading;
using System.Web;
using C1.Win.C1FlexGrid;
using Newtonsoft.Json.Linq;
using oAuthLib;

namespace NorsaTec
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Row creation and grid refreshes go through Invoke, so this can run off the UI thread; it
        /// also sleeps while waiting for the flag. type selects home (0), mentions (1) or one of
        /// the tab request types. comboBox2SelectedIndex matters only for the search type, where it
        /// picks the search kind. curst must be the tab the request is for, because the tab paths
        /// read and write its fields throughout.
        /// </summary>
        private void updateTimeLine(int type, int comboBox2SelectedIndex)
        {
            // requestKey, not type, is the value kept in tokenDic and tested at the end, because
            // the tab cases below reassign type.
            int requestKey = type;
            // Tab requests are keyed per tab, so the same kind of request from different tabs gets
            // different keys. For example, type 9 on tabIndex 3 gives key 309 and type 10 on
            // tabIndex 2 gives 210.
            if (requestKey >= 9) requestKey += curst.tabIndex * 100;
            // A request with the same key is already queued or running, so this duplicate is
            // dropped rather than queued again. The check and the entry are made under one lock.
            lock (tokenDic.SyncRoot)
            {
                if (tokenDic.ContainsKey(requestKey)) return;
                tokenDic.Add(requestKey, null);
            }
            // Set once this request holds accessFlg; only then does the finally clear it.
            bool owner = false;
            try
            {
                // When this is the only pending request, the secondary status line is cleared
                // before waiting starts.
                if (tokenDic.Count == 1) statusMessage2("");
                // Deadline for getting accessFlg is 40 seconds from now. At one poll every 150 ms
                // that is about 266 tries before the request gives up.
                DateTime tm = DateTime.Now.AddSeconds(40);
                // breakFlg is tested first, so once it is set no further attempt is made and owner
                // stays false. The assignment inside the condition records whether takeAccessFlg
                // succeeded.
                while (!breakFlg && !(owner = takeAccessFlg()))
                {
                    // Shows how many other requests are pending; with three keys in tokenDic this
                    // reads "(Wait:2)".
                    statusMessage2("(Wait:" + (tokenDic.Count - 1) + ")");
                    Thread.Sleep(150);
                    if (tm < DateTime.Now)
                    {
                        statusMessage2("");
                        // Timing out returns without fetching. owner is still false, so the
                        // finally only removes this request's key.
                        return;
                    }
                }
                // Refreshes the waiting count now that the wait is over; other requests may still
                // be queued behind this one.
                if (tokenDic.Count == 1) statusMessage2(""); else statusMessage2("(Wait:" + (tokenDic.Count - 1) + ")");
                // A stop request that arrived while waiting ends the call here, and the finally
                // clears accessFlg if this request took it.
                if (breakFlg)
                {
                    return;
                }
                otw._pin = "";
                // All three account values must be non-empty; otherwise a status message asks for
                // setup first and nothing is fetched.
                if (curName.Length == 0 || curToken.Length == 0 || curTokenSec.Length == 0)
                {
                    statusMessage("先に設定してください。");
                    return;
                }
                string tweets = "";
                string condition = "";
                // Every query starts from the configured page size. For tlCount 50, lastId 123 and
                // chgTcoMode on, the home case builds "?count=50&since_id=123&include_entities=t".
                condition = "?count=" + settingData.tlCount;
                string sUrl = "";
                // setgrid and setdt are the grid and table the parsed rows go into. listtype holds
                // the tab's search kind for choosing the parser later, and stays -1 for home and
                // mentions.
                C1FlexGrid setgrid = null;
                DataTable setdt = null;
                int listtype = -1;
                switch (type)
                {
                    case 0:
                        // since_id limits the home fetch to posts newer than the stored id; while
                        // lastId is 0 the newest page is fetched.
                        sUrl = tlUrl;
                        setgrid = dataGridView1;
                        setdt = timelineDt;
                        if (lastId != 0) condition += "&since_id=" + lastId;
                        if (settingData.chgTcoMode) condition += "&include_entities=t";
                        break;

                    case 1:
                        // Same as the home case, but for mentions, with its own bookmark mnlastId
                        // and its own table timelineMn.
                        sUrl = mnUrl;
                        setgrid = dataGridView2;
                        setdt = timelineMn;
                        if (mnlastId != 0) condition += "&since_id=" + mnlastId;
                        if (settingData.chgTcoMode) condition += "&include_entities=t";
                        break;

                    case (int)UpdType.Search:
                        {
                            // A new search on the current tab; autoRefresh decides whether the
                            // tab's existing rows are cleared first.
                            setgrid = curst.dataGridView3;
                            bool autoRefresh = true;
                            if (comboBox2SelectedIndex == 0 || comboBox2SelectedIndex == 1 || comboBox2SelectedIndex == 11)
                            {
                                // Rows are kept only when the tab is still in auto mode and the
                                // same kind of search is repeated with the same term. For example,
                                // index 0 with textBox3 "@abc" after a user search that stored
                                // "abc" matches, so the new page is added to the old rows.
                                if (curst.autoLine && ((comboBox2SelectedIndex == 0 && curst.lastSearchType == 1 && curst.textBox3.Text.Replace("@", "").Equals(curst.lastSearchTerm)) ||
                                    (comboBox2SelectedIndex == 1 && curst.lastSearchType == 2 && curst.textBox3.Text.Equals(curst.lastSearchTerm)) ||
                                    (comboBox2SelectedIndex == 11 && curst.lastSearchType == 11 && curst.lastListName.Equals(curst.lastSearchTerm))))
                                {
                                    autoRefresh = false;
                                }
                            }
                            // autoLine is reset here and set again only by the user, keyword and
                            // list branches below, so every other search kind clears the table on
                            // its next run.
                            curst.autoLine = false;
                            if (autoRefresh)
                            {
                                // Clearing gives a fresh result list; when autoRefresh is false
                                // the new rows are added to the existing ones instead.
                                curst.tabTimeLine.Rows.Clear();
                            }
                            setdt = curst.tabTimeLine;
                            if (comboBox2SelectedIndex == 0)
                            {
                                // For a user search, the text without "@" fills usrUrl's
                                // placeholder and is also sent as screen_name.
                                sUrl = string.Format(usrUrl, curst.textBox3.Text.Trim().Replace("@", ""));
                                condition += "&screen_name=" + curst.textBox3.Text.Trim().Replace("@", "");
                                if (settingData.ShowUserReTweet)
                                {
                                    condition += "&include_rts=true";
                                }
                                if (settingData.chgTcoMode) condition += "&include_entities=t";
                                curst.lastSearchType = 1; // ユーザ発言検索 | user tweet search
                                // moreReadTarget keeps the screen name without "@". The type-10
                                // read-more path uses it to rebuild the screen_name parameter.
                                curst.moreReadTarget = curst.textBox3.Text.Trim().Replace("@", "");
                                // autoLine and lastSearchTerm set here let the next identical user
                                // search keep the current rows.
                                curst.autoLine = true;
                                curst.lastSearchTerm = curst.moreReadTarget;
                            }
                            else if (comboBox2SelectedIndex == 1)
                            {
                                sUrl = serUrl;
                                // jp narrows the keyword search by language when jpSearchFlg is
                                // set.
                                string jp = "";
                                if (settingData.jpSearchFlg)
                                {
                                    jp = "&lang=ja";
                                }
                                // The keyword query replaces the whole condition, so count is
                                // dropped and rpp is used instead, capped at 100. For tlCount 200
                                // the query ends "&rpp=100"; for 50 it ends "&rpp=50".
                                condition = "?q=" + twEnc(curst.textBox3.Text) + jp + "&rpp=" + (settingData.tlCount > 100 ? 100 : settingData.tlCount);
                                if (settingData.chgTcoMode) condition += "&include_entities=t";
                                curst.lastSearchType = 2; // キーワード検索 | keyword search
                                // For keyword search, moreReadTarget stores the full query. The
                                // type-11 refresh reuses it unchanged.
                                curst.moreReadTarget = condition;
                                curst.autoLine = true;
                                curst.lastSearchTerm = curst.textBox3.Text;
                            }
                            else if (comboBox2SelectedIndex == 2) // フォロー | follower
                            {
                                // Follower and friend lists are paged by cursor, and -1 asks for
                                // the first page.
                                sUrl = @"https://api.twitter.com/1.1/followers/list.json";
                                condition += "&cursor=-1";
                                curst.lastSearchType = 4;
                            }
                            else if (comboBox2SelectedIndex == 4) // お気に入り | favorite
                            {
                                sUrl = @"https://api.twitter.com/1.1/favorites/list.json";
                                curst.lastSearchType = 3;
                            }
                            else if (comboBox2SelectedIndex == 3) // フレンド | friend
                            {
                                sUrl = @"https://api.twitter.com/1.1/friends/list.json";
                                condition += "&cursor=-1";
                                curst.lastSearchType = 7;
                            }
                            else if (comboBox2SelectedIndex == 5) //リツイート by me
                            {
                                // Retweet and direct-message kinds keep the base "?count=N" query;
                                // read-more later appends moreReadParam to it.
                                sUrl = @"https://api.twitter.com/1.1/statuses/retweeted_by_me.json";
                                if (settingData.chgTcoMode) condition += "&include_entities=t";
                                curst.lastSearchType = 5;
                            }
                            else if (comboBox2SelectedIndex == 6) //リツイート to me
                            {
                                sUrl = @"https://api.twitter.com/1.1/statuses/retweets_of_me.json";
                                if (settingData.chgTcoMode) condition += "&include_entities=t";
                                curst.lastSearchType = 6;
                            }
                            else if (comboBox2SelectedIndex == 7)
                            {
                                // Direct messages, received here and sent below, are parsed by
                                // their own branch further down, keyed on kinds 8 and 9.
                                sUrl = @"https://api.twitter.com/1.1/direct_messages.json";
                                curst.lastSearchType = 8;
                            }
                            else if (comboBox2SelectedIndex == 8)
                            {
                                sUrl = @"https://api.twitter.com/1.1/direct_messages/sent.json";
                                curst.lastSearchType = 9;
                            }
                            else if (comboBox2SelectedIndex == 9)
                            {
                                // Blocks (kind 10) come back as user objects and are parsed by the
                                // user-list branch.
                                sUrl = @"https://api.twitter.com/1.1/blocks/list.json";
                                curst.lastSearchType = 10;
                            }
                            else if (comboBox2SelectedIndex == 11)
                            {
                                // lastSearchTerm must look like "user/list". Without a "/", the [1]
                                // index throws, and the outer catch only logs it.
                                string pUserName = curst.lastSearchTerm.Split('/')[0].Replace("@", "");
                                string pListName = curst.lastSearchTerm.Split('/')[1];
                                sUrl = string.Format("https://api.twitter.com/1.1/lists/statuses.json", pUserName, pListName);
                                // List statuses take per_page, so "?count=50" becomes
                                // "?per_page=50". The owner and slug travel as query parameters.
                                condition = condition.Replace("count=", "per_page=");
                                if (settingData.chgTcoMode) condition += "&include_entities=t";
                                condition += string.Format("&slug={0}&owner_screen_name={1}", pListName, pUserName);
                                curst.lastSearchType = 11;
                                curst.autoLine = true;
                                // lastListName keeps "user/list" so the read-more and refresh
                                // paths can rebuild slug and owner_screen_name.
                                curst.lastListName = curst.lastSearchTerm;
                            }
                            else if (comboBox2SelectedIndex == 12)
                            {
                                sUrl = @"https://api.twitter.com/1.1/statuses/retweeted_to_me.json";
                                if (settingData.chgTcoMode) condition += "&include_entities=t";
                                curst.lastSearchType = 12;
                            }
                            // listtype takes the search kind set above: 1 user, 2 keyword, 3
                            // favorites, 4 followers, 5 retweeted by me, 6 retweets of me, 7
                            // friends, 8 received and 9 sent direct messages, 10 blocks, 11 list
                            // and 12 retweeted to me. An index with no branch, such as 10, leaves
                            // sUrl empty and lastSearchType at its old value.
                            listtype = curst.lastSearchType;
                            curst.lastSearchPage = 1;
                            // From here on type 2 marks a tab fetch. The parser is then chosen by
                            // listtype, and the home and mentions bookmarks are left alone.
                            type = 2;
                            // lastUrl is the endpoint that the read-more and refresh paths reuse
                            // later.
                            curst.lastUrl = sUrl;
                            if (curst.moreReadType < 0)
                            {
                                curst.lastSearchPage = 1;
                            }
                            // The grid's Tag carries the search kind along with the grid.
                            setgrid.Tag = curst.lastSearchType;
                        }
                        break;

                    // Read-more for a tab. moreReadType says whether the tab mirrors the home
                    // timeline (1), mentions (2) or a search list (3). moreReadParam holds the
                    // paging parameter to append.
                    case (int)UpdType.MoreRead: // 他のタブからのmore取得 | other-tab more-obtain
                        setgrid = curst.dataGridView3;
                        setdt = curst.tabTimeLine;
                        // Modes 1 and 2 reset type to 0 or 1, so their results go through the
                        // status-array parser, like home and mentions fetches. A moreReadType
                        // outside 1 to 3 leaves sUrl empty.
                        if (curst.moreReadType == 1)
                        {
                            sUrl = tlUrl;
                            condition += "&" + curst.moreReadParam;
                            type = 0;
                        }
                        else if (curst.moreReadType == 2)
                        {
                            sUrl = mnUrl;
                            condition += "&" + curst.moreReadParam;
                            type = 1;
                        }
                        else if (curst.moreReadType == 3)
                        {
                            // Mode 3 reuses the endpoint of the tab's last search and adds the
                            // paging parameter in the form that search kind needs.
                            type = 2;
                            sUrl = curst.lastUrl;
                            switch (curst.lastSearchType)
                            {
                                case 1:
                                    // User timelines need screen_name again because lastUrl
                                    // carries no query.
                                    condition += "&screen_name=" + curst.moreReadTarget;
                                    condition += "&" + curst.moreReadParam;
                                    break;

                                case 5:
                                case 6:
                                case 8:
                                case 9:
                                case 12:
                                    condition += "&" + curst.moreReadParam;
                                    break;

                                case 11:
                                    // Lists page with per_page here too, as in the first list
                                    // fetch.
                                    condition = condition.Replace("count=", "per_page=");
                                    condition += "&" + curst.moreReadParam;
                                    // lastUrl has no query, so the list's owner and slug (lastListName, "@user/list") go here.
                                    condition += string.Format("&slug={0}&owner_screen_name={1}", curst.lastListName.Split('/')[1], curst.lastListName.Split('/')[0].Replace("@", ""));
                                    break;

                                case 2:
                                    // For keyword search, moreReadParam is the server's next_page
                                    // value, which already starts with "?". It therefore replaces
                                    // the query instead of being appended.
                                    condition = curst.moreReadParam;
                                    break;

                                case 3:
                                    condition += "&" + curst.moreReadParam;
                                    break;

                                // For followers, the query is only moreReadParam, so count is not
                                // sent; friends below work the same way.
                                case 4:
                                    condition = "?" + curst.moreReadParam;
                                    break;

                                case 7:
                                    condition = "?" + curst.moreReadParam;
                                    break;

                                case 10:
                                    condition += "&" + curst.moreReadParam;
                                    break;
                            }
                        }
                        // listtype follows the tab's last search kind even in modes 1 and 2. There
                        // type is already 0 or 1, which sends parsing to the status-array branch
                        // anyway.
                        listtype = curst.lastSearchType;
                        break;

                    case 11: // 他のタブから更新 | updated from other-tab
                        // Refreshes the tab's last search with the same endpoint. Kinds not listed
                        // below (3, 4, 7 and 10) send only "?count=N".
                        setgrid = curst.dataGridView3;
                        setdt = curst.tabTimeLine;
                        type = 2;
                        sUrl = curst.lastUrl;
                        switch (curst.lastSearchType)
                        {
                            case 1:
                            case 5:
                            case 6:
                            case 8:
                            case 9:
                            case 12:
                                condition += "&" + curst.moreReadParam;
                                // include_entities=t is added here whatever chgTcoMode says.
                                condition += "&include_entities=t";
                                // A user tab names its user again, as read-more does; without it the signed-in user's posts come back.
                                if (curst.lastSearchType == 1) condition += "&screen_name=" + curst.moreReadTarget;
                                break;

                            case 11:
                                condition = condition.Replace("count=", "per_page=");
                                condition += "&" + curst.moreReadParam;
                                condition += string.Format("&slug={0}&owner_screen_name={1}", curst.lastListName.Split('/')[1], curst.lastListName.Split('/')[0].Replace("@", ""));
                                break;

                            case 2:
                                // moreReadTarget holds the full keyword query saved at search
                                // time, so the refresh repeats it as is.
                                condition = curst.moreReadTarget;
                                break;
                        }
                        listtype = curst.lastSearchType;
                        break;
                }
                // Status text while fetching; breakFlg is checked again before any network call.
                statusMessage("TL取得中・・・");
                if (breakFlg) return;
                try {
                    try {
                        // 取得要求 | acquisition request
                        otw.ConsumerKey = consKey;
                        otw.ConsumerSecret = consSecret;
                        otw.Token = curToken;
                        otw.TokenSecret = curTokenSec;
                        bool sFlg = false;
                        int errCnt = 0;
                        // Retries until a call succeeds. With retryCnt 3 the request is tried up
                        // to four times. After the fourth failure it shows a failure message and
                        // returns, and the finally blocks then clear the status and release the
                        // key and flag.
                        while (!sFlg) {
                            try {
                                // The full URL and the query string are passed to the signing call
                                // as separate arguments.
                                tweets = otw.oAuthWebRequest(oAuthTwitter.Method.GET, sUrl + condition, condition);
                                sFlg = true;
                            } catch {
                                errCnt++;
                                if (errCnt > retryCnt) {
                                    statusMessage2("取得に失敗しました"); return;
                                }
                                statusMessage(string.Format("APIエラー、リトライ{0}回目", errCnt));
                                // A stop request between retries ends the call without more
                                // attempts.
                                if (breakFlg) return;
                            }
                        }
                    } catch {
                        // Reached only by exceptions that the inner retry catch doesn't take, such
                        // as from setting the client's properties.
                        MessageBox.Show("予期せぬエラーが発生しました");
                        return;
                    }
                } finally {
                    // Runs on every exit from the fetch, including the retry-limit return, and
                    // clears the main status line.
                    statusMessage("");
                }
                statusMessage("タイムライン表示を更新中");
                if (breakFlg) return;
                try {
                    ulong lid = 0;
                // 取得した内容を反映 | Reflect obtained contents
                if (type != 2 || listtype == 1 || listtype == 3 || listtype ==5 || listtype == 6 || listtype == 11 || listtype == 12)
                {
                    // A body that isn't a JSON array throws here, outside the inner catch, and is
                    // logged by the outer catch that writes log.txt.
                    JArray json = JArray.Parse(tweets);
                    try
                    {
                        foreach (JToken item in json)
                        {
                            JObject s = (JObject)item;
                            JToken found;
                            // Entries without id_str are skipped.
                            if (!s.TryGetValue("id_str", out found)) continue;
                            bool mnflg = false;
                            ulong id = ulong.Parse(getStringValue(s, "id_str"));
                            DataRow dr = null;
                            try
                            {
                                // New rows come from getNewRow, called on the UI thread. If that
                                // call throws, a message is shown and the whole method returns,
                                // leaving the remaining entries unread.
                                dr = (DataRow)this.Invoke((getNewRowDelegate)getNewRow, setdt);
                            }
                            catch
                            {
                                showMessage("ここで落ちた！");
                                return;
                            }

                            dr["IsChanged"] = false;
                            dr["Id"] = id.ToString();
                            // Name format: 1 gives the display name, 2 gives display name and
                            // screen name, such as "Taro(taro_t)", and any other value gives the
                            // screen name.
                            switch (settingData.nameVisibleType)
                            {
                                case 1: // display name only
                                    dr["Name"] = getStringValue(s["user"], "name");
                                    break;

                                case 2: // displayname+acct
                                    dr["Name"] = getStringValue(s["user"], "name") + "(" + getStringValue(s["user"], "screen_name") + ")";
                                    break;

                                default:
                                    dr["Name"] = getStringValue(s["user"], "screen_name");
                                    break;
                            }
                            string cli = "";
                            // source and protected are read together. If reading fails part way,
                            // the later fields keep the values the new row started with.
                            try
                            {
                                cli = getStringValue(s, "source");
                                dr["Client"] = cli;
                                dr["IsPrivate"] = bool.Parse(getStringValue(s["user"], "protected"));
                            }
                            catch { }
                            dr["ScreenName"] = getStringValue(s["user"], "screen_name");
                            dr["IMGUrl"] = getStringValue(s["user"], "profile_image_url");
                            dr["InReplyToId"] = getStringValue(s, "in_reply_to_status_id");
                            string retweetScreenName = "";
                            bool reTweetflg = false;
                            // 通常RT / stylish RT
                            reTweetflg = s.TryGetValue("retweeted_status", out found);
                            // For a retweet, retweetSourceDisp picks the layout. When it is off,
                            // the row stays credited to the retweeter and the text becomes "RT[↩]
                            // @author:text". When it is on, the row shows the original author,
                            // image, client and reply id, and the retweeter remains only as a "
                            // [RT from @name]" suffix.
                            if (reTweetflg)
                            {
                                if (!settingData.retweetSourceDisp)
                                {
                                    dr["StatusOrigin"] = "RT[↩] @" + getStringValue(s["retweeted_status"]["user"], "screen_name") + ":" + getStringValue(s["retweeted_status"], "text").Replace('\t', ' ');
                                }
                                else
                                {
                                    dr["StatusOrigin"] = "[↩]" + getStringValue(s["retweeted_status"], "text").Replace('\t', ' ');
                                    // This must run before ScreenName is overwritten below,
                                    // because it captures the retweeter's screen name.
                                    retweetScreenName = " [RT from @" + dr["ScreenName"] + "]";
                                    switch (settingData.nameVisibleType)
                                    {
                                        case 1: // display name only
                                            dr["Name"] = getStringValue(s["retweeted_status"]["user"], "name");
                                            break;

                                        case 2: // displayname+acct
                                            dr["Name"] = getStringValue(s["retweeted_status"]["user"], "name") + "(" + getStringValue(s["retweeted_status"]["user"], "screen_name") + ")";
                                            break;

                                        default:
                                            dr["Name"] = getStringValue(s["retweeted_status"]["user"], "screen_name");
                                            break;
                                    }
                                    dr["ScreenName"] = getStringValue(s["retweeted_status"]["user"], "screen_name");
                                    dr["IMGUrl"] = getStringValue(s["retweeted_status"]["user"], "profile_image_url");
                                    try
                                    {
                                        cli = getStringValue(s["retweeted_status"], "source");
                                        dr["Client"] = cli;
                                        dr["IsPrivate"] = bool.Parse(getStringValue(s["retweeted_status"]["user"], "protected"));
                                        dr["InReplyToId"] = getStringValue(s["retweeted_status"], "in_reply_to_status_id");
                                    }
                                    catch { }
                                }
                            }
                            else
                            {
                                dr["StatusOrigin"] =  getStringValue(s, "text").Replace('\t', ' ');
                            }
                            // A post counts as a mention when its text contains "@" followed by
                            // the account name. The test is a plain, case-sensitive substring test
                            // on the text before t.co expansion.
                            mnflg = dr["StatusOrigin"].ToString().Contains("@" + curName);
                            // t.co展開 | t.co expand
                            try
                            {
                                // Each short URL in entities.urls is replaced by its expanded_url
                                // when that is non-empty. If the post has no entities, the
                                // indexing throws, the empty catch takes it and the text stays
                                // unexpanded.
                                if (settingData.chgTcoMode)
                                {
                                    string wkSt = dr["StatusOrigin"].ToString();
                                    if (s["entities"]["urls"] != null)
                                    {
                                        foreach (JToken urlItem in s["entities"]["urls"].Children())
		                                {
                                            JObject urlInfo = (JObject)urlItem;
                                            if (urlInfo["url"] != null && urlInfo["expanded_url"] != null &&
                                                ((string)urlInfo["expanded_url"]).Length > 0)
                                            {
                                                wkSt = wkSt.Replace((string)urlInfo["url"], (string)urlInfo["expanded_url"]);
                                            }
		                                }
                                    }
                                    // wkSt is written back only when every replacement succeeded;
                                    // an exception leaves the original text.
                                    dr["StatusOrigin"] = wkSt;
                                }
                            }
			                catch (Exception)
			                {
			                }
                            // Via
                            if (settingData.showClientName)
                            {
                                // A client other than "web" gets a " (via.…)" suffix built by
                                // getText; an empty or "web" source adds nothing.
                                if (cli.Length != 0 && !cli.Equals("web"))
                                {
                                    cli = " (via." + getText(cli) + ")";
                                }
                                else
                                {
                                    cli = "";
                                }
                                // Status is the displayed text: the expanded text, then the client
                                // suffix, then the retweet suffix, in that order.
                                dr["Status"] = dr["StatusOrigin"] + cli + retweetScreenName;
                            }
                            else
                            {
                                // Without client names, Status is the text plus any retweet
                                // suffix.
                                dr["Status"] = dr["StatusOrigin"] + retweetScreenName;
                            }
                            try
                            {
                                // A missing or unparsable favorited flag counts as false.
                                dr["favorited"] = bool.Parse(getStringValue(s, "favorited"));
                            }
                            catch
                            {
                                dr["favorited"] = false;
                            }
                            // The format takes the offset hours from zz and expects a literal "00"
                            // after them, so an offset such as "+0900" parses as nine hours. With
                            // DateTimeStyles.None the time is converted to local time. Text that
                            // doesn't match throws and ends the page through the catch below.
                            string format = "ddd MMM dd HH':'mm':'ss zz'00' yyyy";
                            dr["Time"] = DateTime.ParseExact(getStringValue(s, "created_at"),
                                        format, System.Globalization.DateTimeFormatInfo.InvariantInfo,
                                        System.Globalization.DateTimeStyles.None);
                            GridAddRow(setgrid, setdt, dr);
                            if (settingData.logWrite)
                            {
                                // When logWrite is on, each row is also written to the log through
                                // the UI thread.
                                this.Invoke((datalogWrite)WriteLog, dr);
                            }
                            this.Invoke((dataGridChangeDelegate)gridUpdate, dataGridView1, timelineDt);
                            if (mnflg)
                            {
                                // Mentions are also copied to the mentions table, except retweets,
                                // which are copied only when retweetMentionView allows them.
                                if (!reTweetflg || settingData.retweetMentionView)
                                {
                                    DataRow dr2 = (DataRow)this.Invoke((getNewRowDelegate)getNewRow, timelineMn);
                                    // Copies every column by position, so timelineMn must have at
                                    // least as many columns as the source table, in the same
                                    // order.
                                    for (int i = 0; i < dr.ItemArray.Length; i++)
                                    {
                                        dr2[i] = dr[i];
                                    }
                                    GridAddRow(dataGridView2, timelineMn, dr2);
                                    // updateShow runs on the UI thread after each mention copy.
                                    this.Invoke((simpleDelegate)updateShow);
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // An error on any entry stops the rest of this page. Rows added before it
                        // stay, a marker is shown in the status line and the exception is logged.
                        statusMessage("※");
                        logWrite(ex);
                    }
                }
                else if (listtype == 2) // search-json
                {
                    // Keyword search returns an object rather than an array: statuses holds the
                    // posts and next_page the query for the following page.
                    JObject json = JObject.Parse(tweets);
                    try
                    {
                        if (json["next_page"] != null) // next-page対応 | corresponding to next-page
                        {
                            ((SearchTab)setgrid.Parent).moreReadParam = getStringValue(json, "next_page");
                        }
                        if (json["statuses"] != null)
                        {
                            // Statuses are walked from last to first, so the array's final entry
                            // is added first.
                            for (int i = ((JArray)json["statuses"]).Count - 1; i >= 0; i--)
                            {
                                JObject s = (JObject)json["statuses"][i];
                                JToken found;
                                if (s.TryGetValue("id_str", out found))
                                {
                                    ulong id = ulong.Parse(getStringValue(s, "id_str"));
                                    DataRow dr = null;
                                    try
                                    {
                                        dr = (DataRow)this.Invoke((getNewRowDelegate)getNewRow, setdt);
                                    }
                                    catch
                                    {
                                        showMessage("ここで落ちた！");
                                        return;
                                    }

                                    dr["IsChanged"] = false;
                                    dr["Id"] = id.ToString();
                                    switch (settingData.nameVisibleType)
                                    {
                                        case 1: // display name only
                                            dr["Name"] = getStringValue(s["user"], "name");
                                            break;

                                        case 2: // displayname+acct
                                            dr["Name"] = getStringValue(s["user"], "name") + "(" + getStringValue(s["user"], "screen_name") + ")";
                                            break;

                                        default:
                                            dr["Name"] = getStringValue(s["user"], "screen_name");
                                            break;
                                    }
                                    string cli = "";
                                    try
                                    {
                                        cli = getStringValue(s, "source");
                                        dr["Client"] = cli;
                                        // Search results are always marked as not protected.
                                        dr["IsPrivate"] = false;
                                    }
                                    catch { }
                                    dr["ScreenName"] = getStringValue(s["user"], "screen_name");
                                    dr["IMGUrl"] = getStringValue(s["user"], "profile_image_url");
                                    string retweetScreenName = "";
                                    if (s.TryGetValue("in_reply_to_status_id", out found))
                                    {
                                        // The reply id is stored as the raw JSON token, and only
                                        // when the key is present.
                                        dr["InReplyToId"] = s["in_reply_to_status_id"];
                                    }
                                    dr["StatusOrigin"] = getStringValue(s, "text").Replace('\t', ' ');
                                    // t.co展開 | t.co expand
                                    try
                                    {
                                        if (settingData.chgTcoMode)
                                        {
                                            string wkSt = dr["StatusOrigin"].ToString();
                                            // Unlike the home branch, entities is checked for
                                            // null, so a post without it keeps its text
                                            // unexpanded; other errors are logged.
                                            if (s["entities"] != null)
                                            {
                                                if (s["entities"]["urls"] != null)
                                                {
                                                    foreach (JToken urlItem in s["entities"]["urls"].Children())
                                                    {
                                                        JObject urlInfo = (JObject)urlItem;
                                                        if (urlInfo["url"] != null && urlInfo["expanded_url"] != null &&
                                                            ((string)urlInfo["expanded_url"]).Length > 0)
                                                        {
                                                            wkSt = wkSt.Replace((string)urlInfo["url"], (string)urlInfo["expanded_url"]);
                                                        }
                                                    }
                                                }
                                            }
                                            dr["StatusOrigin"] = wkSt;
                                        }
                                    }
                                    catch(Exception ex)
                                    {
                                        logWrite(ex);
                                    }
                                    // via
                                    if (settingData.showClientName)
                                    {
                                        if (cli.Length != 0 && !cli.Equals("web"))
                                        {
                                            cli = " (via." + getText(cli) + ")";
                                        }
                                        else
                                        {
                                            cli = "";
                                        }
                                        dr["Status"] = dr["StatusOrigin"] + cli + retweetScreenName;
                                    }
                                    else
                                    {
                                        dr["Status"] = dr["StatusOrigin"] + retweetScreenName;
                                    }
                                    // This format expects a colon inside the offset and allows a
                                    // one-digit day, for example "Wed Aug 7 13:08:45 +00:00 2013".
                                    string format = "ddd MMM d HH:mm:ss zzz yyyy";
                                    dr["Time"] = DateTime.ParseExact(getStringValue(s, "created_at"),
                                                format, System.Globalization.DateTimeFormatInfo.InvariantInfo,
                                                System.Globalization.DateTimeStyles.None);
                                    GridAddRow(setgrid, setdt, dr);
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        statusMessage("※");
                        logWrite(ex);
                    }
                }
                else if (listtype == 4 || listtype == 7 || listtype == 10 || listtype == 11) // followers/list & friends/list
                {
                    // User lists come as an object whose users array holds user objects; the
                    // latest post of each user is under status.
                    JObject users = JObject.Parse(tweets);
                    try
                    {
                        foreach (JToken item in users["users"])
                        {
                            JObject s = (JObject)item;
                            JToken found;
                            if (!s.TryGetValue("id_str", out found)) continue;
                            ulong id = ulong.Parse(getStringValue(s, "id_str"));
                            DataRow dr = null;
                            try
                            {
                                dr = (DataRow)this.Invoke((getNewRowDelegate)getNewRow, setdt);
                            }
                            catch
                            {
                                showMessage("ここで落ちた！");
                                return;
                            }

                            dr["IsChanged"] = false;
                            dr["Id"] = id.ToString();
                            switch (settingData.nameVisibleType)
                            {
                                case 1: // display name only
                                    // Names are read straight from the user object here, not from
                                    // a nested user.
                                    dr["Name"] = (string)s["name"];
                                    break;

                                case 2: // displayname+acct
                                    dr["Name"] = (string)s["name"] + "(" + (string)s["screen_name"] + ")";
                                    break;

                                default:
                                    dr["Name"] = (string)s["screen_name"];
                                    break;
                            }
                            string cli = "";
                            try
                            {
                                cli = getStringValue(s, "source");
                                dr["Client"] = cli;
                                // User objects carry protected at the top level.
                                dr["IsPrivate"] = bool.Parse(getStringValue(s, "protected"));
                            }
                            catch { }
                            dr["ScreenName"] = (string)s["screen_name"];
                            dr["IMGUrl"] = (string)s["profile_image_url"];
                            // The reply id, and below the text, come from the user's latest
                            // status.
                            dr["InReplyToId"] = getStringValue(s["status"], "in_reply_to_status_id");
                            string retweetScreenName = "";
                            // 通常RT / stylish RT
                            bool reTweetflg = s.TryGetValue("retweeted_status", out found);
                            // Retweet handling mirrors the home branch, but retweeted_status is
                            // looked up at the top level of the user object.
                            if (reTweetflg)
                            {
                                if (!settingData.retweetSourceDisp)
                                {
                                    dr["StatusOrigin"] = "RT[↩] @" + getStringValue(s["retweeted_status"]["user"], "screen_name") + ":" + getStringValue(s["retweeted_status"], "text").Replace('\t', ' ');
                                }
                                else
                                {
                                    dr["StatusOrigin"] = "[↩]" + getStringValue(s["retweeted_status"], "text").Replace('\t', ' ');
                                    retweetScreenName = " [RT from @" + dr["ScreenName"] + "]";
                                    switch (settingData.nameVisibleType)
                                    {
                                        case 1: // display name only
                                            dr["Name"] = getStringValue(s["retweeted_status"]["user"], "name");
                                            break;

                                        case 2: // displayname+acct
                                            dr["Name"] = getStringValue(s["retweeted_status"]["user"], "name") + "(" + getStringValue(s["retweeted_status"]["user"], "screen_name") + ")";
                                            break;

                                        default:
                                            dr["Name"] = getStringValue(s["retweeted_status"]["user"], "screen_name");
                                            break;
                                    }
                                    dr["ScreenName"] = getStringValue(s["retweeted_status"]["user"], "screen_name");
                                    dr["IMGUrl"] = getStringValue(s["retweeted_status"]["user"], "profile_image_url");
                                    try
                                    {
                                        cli = getStringValue(s["retweeted_status"], "source");
                                        dr["Client"] = cli;
                                        dr["IsPrivate"] = bool.Parse(getStringValue(s["retweeted_status"]["user"], "protected"));
                                        dr["InReplyToId"] = getStringValue(s["retweeted_status"], "in_reply_to_status_id");
                                    }
                                    catch { }
                                }
                            }
                            else
                            {
                                dr["StatusOrigin"] = getStringValue(s["status"], "text").Replace('\t', ' ');
                            }
                            // A user with no text gets a placeholder instead of an empty cell.
                            if (dr["StatusOrigin"].ToString().Length==0)
                            {
                                dr["StatusOrigin"] = "<つぶやき無し>";
                            }
                            // t.co展開 | t.co expand
                            try
                            {
                                if (settingData.chgTcoMode)
                                {
                                    string wkSt = dr["StatusOrigin"].ToString();
                                    if (s["entities"]["urls"] != null)
                                    {
                                        foreach (JToken urlItem in s["entities"]["urls"].Children())
                                        {
                                            JObject urlInfo = (JObject)urlItem;
                                            if (urlInfo["url"] != null && urlInfo["expanded_url"] != null &&
                                                ((string)urlInfo["expanded_url"]).Length > 0)
                                            {
                                                wkSt = wkSt.Replace((string)urlInfo["url"], (string)urlInfo["expanded_url"]);
                                            }
                                        }
                                    }
                                    dr["StatusOrigin"] = wkSt;
                                }
                            }
                            catch (Exception)
                            {
                            }

                            // via
                            if (settingData.showClientName)
                            {
                                if (cli.Length != 0 && !cli.Equals("web"))
                                {
                                    cli = " (via." + getText(cli) + ")";
                                }
                                else
                                {
                                    cli = "";
                                }
                                dr["Status"] = dr["StatusOrigin"] + cli + retweetScreenName;
                            }
                            else
                            {
                                dr["Status"] = dr["StatusOrigin"] + retweetScreenName;
                            }
                            try
                            {
                                dr["favorited"] = bool.Parse(getStringValue(s, "favorited"));
                            }
                            catch
                            {
                                dr["favorited"] = false;
                            }
                            // created_at is read from the user object itself, not from its status.
                            string format = "ddd MMM dd HH':'mm':'ss zz'00' yyyy";
                            dr["Time"] = DateTime.ParseExact(getStringValue(s, "created_at"),
                                        format, System.Globalization.DateTimeFormatInfo.InvariantInfo,
                                        System.Globalization.DateTimeStyles.None);
                            GridAddRow(setgrid, setdt, dr);
                            DateTime dt = (DateTime)dr["Time"];
                            // Each row overwrites lastDateTime, so it ends as the last row's time
                            // minus 1 ms.
                            curst.lastDateTime = dt.AddMilliseconds(-1);
                        }
                    }
                    catch(Exception ex)
                    {
                        statusMessage("※");
                        logWrite(ex);
                    }
                }
                else if (listtype == 8 || listtype == 9)
                {
                    // Received (8) and sent (9) direct messages share this branch. Entries are not
                    // checked for id_str, and any error ends the page without a message.
                    JArray json = JArray.Parse(tweets);
                    try
                    {
                        foreach (JToken item in json)
                        {
                            JObject s = (JObject)item;
                            // A value that isn't a number throws here and ends the rest of the
                            // page.
                            ulong id = ulong.Parse(getStringValue(s, "id_str"));
                            DataRow dr = (DataRow)this.Invoke((getNewRowDelegate)getNewRow, setdt);

                            dr["IsChanged"] = false;
                            dr["Id"] = id.ToString();
                            switch (settingData.nameVisibleType)
                            {
                                case 1: // display name only
                                    dr["Name"] = getStringValue(s["sender"], "name");
                                    break;

                                case 2: // displayname+acct
                                    dr["Name"] = getStringValue(s["sender"], "name") + "(" + getStringValue(s, "sender_screen_name") + ")";
                                    break;

                                default:
                                    dr["Name"] = getStringValue(s, "sender_screen_name");
                                    break;
                            }
                            dr["ScreenName"] = getStringValue(s, "sender_screen_name");
                            string to = getStringValue(s, "recipient_screen_name");
                            // Messages addressed to someone else, that is sent ones, get
                            // "@recipient " in front; received ones show only the text.
                            if (!to.Equals(curName))
                            {
                                // Text is HTML-decoded, and tabs become ideographic spaces
                                // (U+3000) instead of the ASCII spaces used by the other branches.
                                dr["Status"] = "@" + to + " " + HttpUtility.HtmlDecode(getStringValue(s, "text")).Replace('\t', '　');
                            }
                            else
                            {
                                dr["Status"] = HttpUtility.HtmlDecode(getStringValue(s, "text")).Replace('\t', '　');
                            }
                            // Direct messages are always marked private.
                            dr["IsPrivate"] = true;
                            dr["IMGUrl"] = getStringValue(s["sender"], "profile_image_url");
                            string format = "ddd MMM dd HH':'mm':'ss zz'00' yyyy";
                            dr["Time"] = DateTime.ParseExact(getStringValue(s, "created_at"),
                                        format, System.Globalization.DateTimeFormatInfo.InvariantInfo,
                                        System.Globalization.DateTimeStyles.None);
                            GridAddRow(setgrid, setdt, dr);
                        }
                    }
                    catch
                    {
                    }


                }
                // Only home (type 0) and mentions (type 1) fetches, including read-more modes 1
                // and 2, reach their since_id bookmarks, and a bookmark only ever moves upward;
                // tab fetches skip this.
                switch (type)
                {
                    case 0:
                        if (lastId < lid)
                        {
                            lastId = lid;
                        }
                        break;

                    case 1:
                        if (mnlastId < lid)
                        {
                            mnlastId = lid;
                        }
                        break;
                }
                    // The target grid is refreshed from its table on the UI thread once the whole
                    // page is in.
                    this.Invoke((dataGridChangeDelegate)gridUpdate, setgrid, setdt);
                    // SendMeilFunc runs after every fetch that reaches this point, whatever the
                    // parser did.
                    SendMeilFunc();
                    // requestKey is 1 only for a mentions fetch, so chgFst is set after the first
                    // mentions load.
                    if (requestKey == 1)
                    {
                        chgFst = true;
                    }
                } finally {
                    statusMessage("");
                }
            }
            catch (Exception ex)
            {
                // Anything not caught inside is appended to log.txt in the working directory, such
                // as a JSON parse error, followed by a separator line with the time.
                StreamWriter sw = new StreamWriter("log.txt", true);
                sw.WriteLine(ex.ToString());
                sw.WriteLine("GetTLINE-----------------------------------" +
                             System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                sw.Close();
            }
            finally
            {
                // This request's key is released on every exit path, including the waiting timeout;
                // the lock only by the request that holds it.
                if (owner) accessFlg = false;
                if (tokenDic.ContainsKey(requestKey)) tokenDic.Remove(requestKey);
            }
        }

        /// <summary>
        /// Sets accessFlg when it is free, in one step, so that two waiters cannot both take it.
        /// True when the caller now holds it.
        /// </summary>
        private bool takeAccessFlg()
        {
            lock (accessLock)
            {
                // If another request already holds the flag, the caller keeps polling in
                // updateTimeLine's wait loop.
                if (accessFlg) return false;
                accessFlg = true;
                return true;
            }
        }
    }
}
