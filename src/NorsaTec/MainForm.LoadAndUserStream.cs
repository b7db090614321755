/*
 * Loads the saved settings into the form's tables and controls, opens the streaming connection on
 * the first activation, and turns each streamed JSON message into timeline rows. Form1_Load must
 * run first: it builds settingData, the five tables and otw, and leaves fstFlg false so that
 * Form1_Activated does the one-time binding and connection. otw_OnRecieve reads a message, builds
 * a row through Invoke on the UI thread, and hands it to GridAddRow. GridAddRow drops muted,
 * NG-word and duplicate rows, queues mail lines, and trims tables to their limits. Background work
 * such as reloadImage starts through BeginInvoke and claims the shared accessFlg before it touches
 * a table.
 */
namespace NorsaTec
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Net.Mail;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Web;
    using System.Windows.Forms;
    using C1.Win.C1FlexGrid;
    using Newtonsoft.Json.Linq;
    public partial class MainForm : Form
    {
        /// <summary>
        /// Fills the IC column of every row that still holds DBNull, using getImageData with the
        /// row's IMGUrl and ScreenName. It runs through BeginInvoke on a pool thread. It first
        /// polls takeAccessFlg every 100 ms and gives up without loading after 60 seconds or once
        /// breakFlg is set. Any exception during loading is swallowed.
        /// </summary>
        private void reloadImage(DataTable dt)
        {
            bool owner = false;
            try
            {
                // Deadline for the wait: 60 seconds from now. At 100 ms per poll this allows about
                // 600 attempts.
                DateTime tLimit = System.DateTime.Now.AddSeconds(60);
                // The loop ends when breakFlg is set or takeAccessFlg succeeds. Because &&
                // short-circuits, owner is not assigned again once breakFlg is true, so it stays
                // false in that case.
                while (!this.breakFlg && !(owner = this.takeAccessFlg()))
                {
                    Thread.Sleep(100);
                    if (tLimit < System.DateTime.Now)
                    {
                        return;
                    }
                }
                // breakFlg can end the wait without ownership, so this returns before any row is
                // touched.
                if (this.breakFlg)
                {
                    return;
                }
                // The flag was taken by takeAccessFlg; the finally clears it only when this call
                // holds it, not after a timed-out wait.
                foreach (DataRow dr in dt.Rows)
                {
                    // Only rows without an image are fetched, so a second call on the same table
                    // skips rows that are already loaded.
                    if (dr["IC"] == System.DBNull.Value)
                    {
                        dr["IC"] = this.getImageData(dr["IMGUrl"].ToString(), dr["ScreenName"].ToString());
                    }
                }
            }
            catch { }
            finally
            {
                if (owner) this.accessFlg = false;
            }
        }

        /// <summary>
        /// Every UTF-8 byte outside unreservedChars becomes %XX. For example, a space becomes
        /// "%20" and "あ" becomes "%E3%81%82".
        /// </summary>
        private string UrlEncode(string value)
        {
            StringBuilder result = new StringBuilder();
            foreach (byte symbol in Encoding.UTF8.GetBytes(value))
            {
                // The byte is cast to char only for the lookup. Each byte of a multibyte UTF-8
                // sequence is escaped on its own unless unreservedChars contains that exact char
                // code.
                if (unreservedChars.IndexOf((char)symbol) != -1)
                {
                    result.Append((char)symbol);
                }
                else
                {
                    // X2 writes two uppercase hex digits, so byte 10 becomes "%0A" and byte 255
                    // becomes "%FF".
                    result.Append("%" + string.Format("{0:X2}", symbol));
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Handles a ToolStripMenuItem whose Text is the target itself: a user name, a tag, or a
        /// link.
        /// </summary>
        private void mi_Click(object sender, EventArgs e)
        {
            string url = ((ToolStripMenuItem)sender).Text;
            // Menu text starting with "@" opens a user search tab (STtype.UserName). Text starting
            // with "#" opens a tag search (STtype.TagName). Anything else is treated as a link.
            if (url.IndexOf("@") == 0)
            {
                SearchTab st = new SearchTab();
                this.SetSearchTabStatus(st);
                st.textBox3.Text = url;
                st.comboBox2.SelectedIndex = (int)STtype.UserName;
                // tabIndex is set to the count before the Add, so it is the new page's position.
                // getTline(UpdType.Search) then reads the selected tab, which is why SelectedTab must
                // be set first.
                st.tabIndex = this.tabControl4.TabPages.Count;
                this.tabControl4.TabPages.Add(st);
                this.tabControl4.SelectedTab = st;
                // The search tab is already added and selected, so getTline reads its settings
                // from tabControl4.SelectedTab.
                this.getTline((int)UpdType.Search);
            }
            else if (url.IndexOf("#") == 0)
            {
                SearchTab st = new SearchTab();
                this.SetSearchTabStatus(st);
                st.textBox3.Text = url;
                st.comboBox2.SelectedIndex = (int)STtype.TagName;
                st.tabIndex = this.tabControl4.TabPages.Count;
                this.tabControl4.TabPages.Add(st);
                this.tabControl4.SelectedTab = st;
                this.getTline((int)UpdType.Search);
            }
            else
            {
                Uri uri;
                // Only absolute http or https addresses are opened. Any other text, such as a
                // relative path or another scheme, returns without doing anything.
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri) ||
                    (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }
                // An empty or whitespace-only openBrowser lets Process.Start open the address with
                // the shell's default handler. Otherwise the configured program is started with
                // the address as its argument.
                if (settingData.openBrowser.Trim().Length == 0)
                {
                    Process.Start(uri.AbsoluteUri);
                }
                else
                {
                    Process.Start(settingData.openBrowser.Trim(), uri.AbsoluteUri);
                }
            }
        }

        /// <summary>
        /// These three handlers forward grid events raised by a SearchTab to the main grid's
        /// handlers, so search tabs share the main grid's mouse, key and double-click behaviour.
        /// </summary>
        void st_OnDgMouseUp(object sender, MouseEventArgs e)
        {
            this.dataGridView1_MouseUp(sender, e);
        }

        void st_OnDgKeyDown(object sender, KeyEventArgs e)
        {
            this.dataGridView1_KeyDown(sender, e);
        }

        void st_OnDgDoubleClick(object sender, MouseEventArgs e)
        {
            this.dataGridView1_MouseDoubleClick(sender, e);
        }

        /// <summary>
        /// Adds every start index of match in str to tList as a key with a null value. The search
        /// restarts one character past each hit, so overlapping hits all count: str "aaa" with
        /// match "aa" adds keys 0 and 1. Dictionary.Add throws if tList already holds one of those
        /// positions.
        /// </summary>
        private void setDicList(string str, string match, Dictionary<int, string> tList)
        {
            int target = 0;
            int matchPos = 0;
            while ((matchPos = str.IndexOf(match, target)) >= 0)
            {
                tList.Add(matchPos, null);
                target = matchPos + 1;
            }
        }

        /// <summary>
        /// One-time start-up work, gated by fstFlg, which Form1_Load leaves false. Later
        /// activations do nothing.
        /// </summary>
        private void Form1_Activated(object sender, EventArgs e)
        {
            if (this.fstFlg == false)
            {
                if (settingData.useMutex)
                {
                    // 現在のプロジェクトでの多重起動チェック
                    this.mutex = new Mutex(false, "WNTwit");
                    // WaitOne with a zero timeout tests the named mutex without blocking; false
                    // means another process already holds it.
                    if (this.mutex.WaitOne(0, false) == false)
                    {
                        if (settingData.useMutex)
                        {
                            // fstFlg is set before Close so that an activation during shutdown
                            // does not run this start-up path again.
                            this.fstFlg = true;
                            MessageBox.Show("多重起動はできません。\r\n多重起動したい場合は、設定ファイル内のuseMutexをFalseに設定してください");
                            Close();
                            return;
                        }
                    }
                }
                // The tables built in Form1_Load are bound here, after the form exists, and column
                // widths are then applied to each grid.
                this.dataGridView1.DataSource = this.timelineDt;
                this.dataGridView2.DataSource = this.timelineMn;
                this.c1FlexGrid1.DataSource = this.timelineSc;
                bandWidth(this.dataGridView1);
                bandWidth(this.dataGridView2);
                bandWidth(this.c1FlexGrid1);
                if (settingData.PositionSave)
                {
                    this.Top = settingData.fTop;
                    this.Left = settingData.fLeft;
                }
                this.Visible = true;
                // otw is created in Form1_Load, so these subscriptions depend on Load having run
                // first.
                otw.OnRecieve += otw_OnRecieve;
                otw.OnDataOff += otw_OnDataOff;
                this.fstFlg = true;
                this.fstGet = true;
                // Without a selected account nothing is loaded and no stream is opened. The two
                // getTline calls start loads for types 0 and 1 before the stream starts.
                if (comboBox1.SelectedIndex != -1)
                {
                    this.getTline(0);
                    // DoEvents and the 200 ms pause separate the two asynchronous load starts
                    // while keeping the window responsive.
                    Application.DoEvents();
                    Thread.Sleep(200);
                    this.getTline(1);
                    // A fresh GUID tags this connection. otw_OnDataOff ignores drop events whose
                    // token differs, so events from an older connection cannot trigger a retry.
                    this.connectToken = Guid.NewGuid();
                    otw.UniqKey = connectToken;
                    otw.startOAuthWebStream(
                        "https://userstream.twitter.com/1.1/user.json", "");
                }
                // fstGet is true only while the initial loads are being started. getTline uses
                // BeginInvoke, so those loads may still be running after it is cleared.
                this.fstGet = false;
            }
        }

        /// <summary>
        /// Reconnects after the stream drops. Code 0 is ignored, as are events for another
        /// connection token and events that arrive while otw reports it is still connecting.
        /// </summary>
        private void otw_OnDataOff(Guid targetToken, int code, Exception ex)
        {
            if (code != 0)
            {
                if (this.connectToken == targetToken)
                {
                    if (!otw.Connecting)
                    {
                        otw.errCnt++;
                        statusMessage(string.Format("接続が失敗しました。再接続試行中・・・{0}回目", otw.errCnt));
                        // The back-off grows by 20 seconds per failure and is capped at 300. The
                        // 3rd failure waits 60 s, and the 15th and every later one waits 300 s.
                        // errCnt is not reset here.
                        int sec = otw.errCnt * 20;
                        if (sec > 300)
                        {
                            sec = 300;
                        }
                        DateTime tLimit = System.DateTime.Now.AddSeconds(sec);
                        // The wait keeps pumping messages every 200 ms instead of blocking for the
                        // whole interval.
                        while (System.DateTime.Now < tLimit)
                        {
                            Application.DoEvents();
                            Thread.Sleep(200);
                        }
                        // Because DoEvents can run this handler again during the wait,
                        // connectRetrying stops a second retry from starting while one is already
                        // running. The finally always releases the guard, even when getTline or
                        // the stream start throws.
                        if (!this.connectRetrying)
                        {
                            try
                            {
                                this.connectRetrying = true;
                                this.getTline(0);
                                this.getTline(1);
                                otw.startOAuthWebStream(
                                    "https://userstream.twitter.com/1.1/user.json", "");
                            }
                            catch { }
                            finally
                            {
                                this.connectRetrying = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// String values are HTML-decoded, so "&amp;amp;" becomes "&amp;". JSON null gives an empty
        /// string. Other types are converted with ToString and then decoded: a boolean gives "True"
        /// or "False", which bool.Parse accepts, and a number gives its digits. A missing key or a
        /// null node makes .Type throw, and the catch turns that into an empty string.
        /// </summary>
        private string getStringValue(JObject node, string keyName)
        {
            try
            {
                switch (node[keyName].Type)
                {
                    case JTokenType.String:
                        return HttpUtility.HtmlDecode((string)node[keyName]);
                    case JTokenType.Null:
                        return string.Empty;
                    case JTokenType.Boolean:
                    default:
                        return HttpUtility.HtmlDecode(node[keyName].ToString());
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A null token casts to a null JObject, and the overload above then returns an empty
        /// string, so a missing "user" object yields empty fields. A token that is not an object
        /// throws InvalidCastException here, outside that overload's try, and the exception reaches
        /// the caller.
        /// </summary>
        private string getStringValue(JToken node, string keyName)
        {
            return this.getStringValue((JObject)node, keyName);
        }

        /// <summary>
        /// Handles one stream message. An object with id_str is a status and becomes a row in
        /// timelineDt, and possibly in timelineMn. An object with "delete" removes a row. Any other
        /// message is ignored. Parse runs before the try, so malformed JSON throws to the stream's
        /// caller.
        /// </summary>
        private void otw_OnRecieve(string text)
        {
            JObject jObj = Newtonsoft.Json.Linq.JObject.Parse(text);
            try
            {
                JToken jToken;
                if (jObj.TryGetValue("id_str", out jToken))
                {
                    bool toMeFlg = false;

                    ulong statusId = ulong.Parse(getStringValue(jObj, "id_str"));
                    DataRow dr = null;
                    try
                    {
                        // Rows are created through Invoke on the UI thread because the table is
                        // bound to a grid.
                        getNewRowDelegate gnrd = new getNewRowDelegate(this.getNewRow);
                        dr = (DataRow)this.Invoke(gnrd, new object[] { this.timelineDt });
                    }
                    catch
                    {
                        showMessage("ここで落ちた！");
                        return;
                    }
                    dr["IsChanged"] = false;
                    dr["Id"] = statusId.ToString();

                    // nameVisibleType 1 shows the display name, 2 shows "name(screen_name)", for
                    // example "Ann(ann_x)", and any other value shows the screen name alone.
                    switch (settingData.nameVisibleType)
                    {
                        case 1:
                            dr["Name"] = getStringValue(jObj["user"], "name");
                            break;
                        case 2:
                            dr["Name"] = getStringValue(jObj["user"], "name") + "(" + getStringValue(jObj["user"], "screen_name") + ")";
                            break;
                        default:
                            dr["Name"] = getStringValue(jObj["user"], "screen_name");
                            break;
                    }

                    string viaStr = string.Empty;
                    // Client is set before the protected flag is parsed. If that parse fails,
                    // Client keeps its value and IsPrivate is left unset.
                    try
                    {
                        viaStr = getStringValue(jObj, "source");
                        dr["Client"] = viaStr;
                        dr["IsPrivate"] = bool.Parse(getStringValue(jObj["user"], "protected"));
                    }
                    catch { }

                    dr["ScreenName"] = getStringValue(jObj["user"], "screen_name");
                    dr["IMGUrl"] = getStringValue(jObj["user"], "profile_image_url");

                    dr["InReplyToId"] = getStringValue(jObj, "in_reply_to_status_id");
                    string retweetSuffix = string.Empty;
                    bool retweeted = false;
                    // For a retweet with retweetSourceDisp on, the row takes the original author's
                    // name, icon, client and reply id. The retweeter is named in a suffix instead.
                    if (jObj.TryGetValue("retweeted_status", out jToken))
                    {
                        retweeted = true;
                        if (settingData.retweetSourceDisp)
                        {
                            dr["StatusOrigin"] = "[↩]" + getStringValue(jObj["retweeted_status"], "text").Replace("\t", " ");
                            // This reads ScreenName before it is overwritten a few lines below, so
                            // the suffix names the retweeter, not the original author.
                            retweetSuffix = " [RT from @" + dr["ScreenName"].ToString() + "]";
                            switch (settingData.nameVisibleType)
                            {
                                case 1:
                                    dr["Name"] = getStringValue(jObj["retweeted_status"]["user"], "name");
                                    break;
                                case 2:
                                    dr["Name"] = getStringValue(jObj["retweeted_status"]["user"], "name") + "(" + getStringValue(jObj["retweeted_status"]["user"], "screen_name") + ")";
                                    break;
                                default:
                                    dr["Name"] = getStringValue(jObj["retweeted_status"]["user"], "screen_name");
                                    break;
                            }

                            dr["ScreenName"] = getStringValue(jObj["retweeted_status"]["user"], "screen_name");
                            dr["IMGUrl"] = getStringValue(jObj["retweeted_status"]["user"], "profile_image_url");
                            try
                            {
                                viaStr = getStringValue(jObj["retweeted_status"], "source");
                                dr["Client"] = viaStr;
                                dr["IsPrivate"] = Boolean.Parse(getStringValue(jObj["retweeted_status"]["user"], "protected"));
                                dr["InReplyToId"] = getStringValue(jObj["retweeted_status"], "in_reply_to_status_id");
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // With retweetSourceDisp off, the retweeter stays the row's author,
                            // and the text is prefixed with the original author's screen name.
                            dr["StatusOrigin"] = "RT[↩] " +
                                "@" + getStringValue(jObj["retweeted_status"]["user"], "screen_name") + ":" +
                                getStringValue(jObj["retweeted_status"], "text").Replace("\t", " ");
                        }
                    }
                    else
                    {
                        dr["StatusOrigin"] = getStringValue(jObj, "text").Replace("\t", " ");
                    }
                    // This is a plain substring test on the text, made before any link expansion.
                    // With curName "bob", text containing "@bobby" also counts as a mention.
                    toMeFlg = dr["StatusOrigin"].ToString().Contains("@" + curName) || dr["StatusOrigin"].ToString().Contains("twitter.com/" + curName + "/");

                    try
                    {
                        // Each short link in the text is replaced by its expanded_url when that
                        // value is not empty. The result is stored only after the loop, so an
                        // exception leaves StatusOrigin as it was.
                        if (settingData.chgTcoMode)
                        {
                            string targetStr = dr["StatusOrigin"].ToString();
                            if (jObj["entities"]["urls"] != null)
                            {
                                foreach (JToken jCurToken in jObj["entities"]["urls"].Children())
                                {
                                    JObject jCurObj = (JObject)jCurToken;
                                    if (jCurObj["url"] != null && jCurObj["expanded_url"] != null)
                                    {
                                        if ((string)jCurObj["expanded_url"] != string.Empty)
                                        {
                                            targetStr = targetStr.Replace((string)jCurObj["url"], (string)jCurObj["expanded_url"]);
                                        }
                                    }
                                }
                            }
                            dr["StatusOrigin"] = targetStr;
                        }
                    }
                    catch (Exception)
                    {
                        ;
                    }

                    if (settingData.showClientName)
                    {
                        // An empty source or "web" adds no client suffix. Any other source adds "
                        // (via." plus the result of getText on the source, followed by ")".
                        if (viaStr.Length != 0 && !viaStr.Equals("web"))
                        {
                            viaStr = " (via." + getText(viaStr) + ")";
                        }
                        else
                        {
                            viaStr = string.Empty;
                        }
                        dr["Status"] = dr["StatusOrigin"].ToString() + viaStr + retweetSuffix;
                    }
                    else
                    {
                        dr["Status"] = dr["StatusOrigin"] + retweetSuffix;
                    }
                    try
                    {
                        // A missing or non-boolean favorited value falls back to false.
                        dr["favorited"] = bool.Parse(getStringValue(jObj, "favorited"));
                    }
                    catch { dr["favorited"] = false; }

                    // zz matches a signed hour offset and '00' matches the literal minutes, so an
                    // offset such as +0900 parses. InvariantInfo supplies the English day and
                    // month names. Because the text carries an offset, ParseExact returns the time
                    // converted to local time.
                    string format = "ddd MMM dd HH':'mm':'ss zz'00' yyyy";
                    dr["Time"] =
                        System.DateTime.ParseExact(getStringValue(jObj, "created_at"),
                        format,
                        System.Globalization.DateTimeFormatInfo.InvariantInfo,
                        System.Globalization.DateTimeStyles.None);

                    // GridAddRow applies the mute, NG-word and duplicate checks. The grid is then
                    // rebound on the UI thread so the new row appears.
                    GridAddRow(dataGridView1, timelineDt, dr);
                    if (settingData.logWrite)
                    {
                        datalogWrite dlw = new datalogWrite(this.WriteLog);
                        this.Invoke(dlw, new object[] { dr });
                    }

                    dataGridChangeDelegate dcgt = new dataGridChangeDelegate(gridUpdate);
                    this.Invoke(dcgt, new object[] { this.dataGridView1, this.timelineDt });

                    // A mention is copied unless it is a retweet and retweetMentionView is off.
                    if (toMeFlg && (!retweeted || settingData.retweetMentionView))
                    {
                        getNewRowDelegate gnrd = new getNewRowDelegate(getNewRow);
                        DataRow ndr = (DataRow)this.Invoke(gnrd, new object[] { this.timelineMn });
                        // The copy goes by column index. This works because Form1_Load builds
                        // every table with the same makeColumns call.
                        for (int ic = 0; ic < dr.ItemArray.Length; ic++)
                        {
                            ndr[ic] = dr[ic];
                        }
                        GridAddRow(dataGridView2, timelineMn, ndr);
                        simpleDelegate simpUp = new simpleDelegate(updateShow);
                        this.Invoke(simpUp);
                    }
                }
                else if (jObj.TryGetValue("delete", out jToken))
                {
                    // Deletions are skipped unless deleteEnable is set. The row is removed from
                    // timelineDt by its id, and the mentions grid is then rebound.
                    if (settingData.deleteEnable == false) return;
                    string deletedId = getStringValue(jObj["delete"]["status"], "id_str");
                    deleteRowDelegate drd = new deleteRowDelegate(deleteRowById);
                    this.Invoke(drd, new object[] { this.timelineDt, deletedId });
                    dataGridChangeDelegate dcgt = new dataGridChangeDelegate(gridUpdate);
                    this.Invoke(dcgt, new object[] { this.dataGridView2, this.timelineMn });
                }
            }
            catch (Exception e)
            {
                // Any failure while building or adding the row shows "※" in the status bar and
                // writes the exception to the log.
                statusMessage("※");
                logWrite(e);
                ;
            }
        }

        /// <summary>
        /// Prepares the selected SearchTab for a Search or MoreRead load and then starts
        /// updateTimeLine on a pool thread with the type and an option. Other types pass option -1.
        /// updateDelegate and iAsyncResult are overwritten on each call, so they refer only to the
        /// latest load. Exceptions, including a failed cast when the selected tab is not a
        /// SearchTab, are only written to the console.
        /// </summary>
        private void getTline(int type)
        {
            try
            {
                int option = -1;
                switch (type)
                {
                    case (int)UpdType.Search:
                        this.curst = (SearchTab)this.tabControl4.SelectedTab;
                        // When the tab does not update automatically, its grid is bound to
                        // clearDt, an empty table with the same columns, so old results disappear
                        // before the new load.
                        if (!curst.autoLine)
                        {
                            ((SearchTab)this.tabControl4.SelectedTab).dataGridView3.DataSource = this.clearDt;
                            bandWidth(((SearchTab)this.tabControl4.SelectedTab).dataGridView3);
                        }
                        option = ((SearchTab)this.tabControl4.SelectedTab).comboBox2.SelectedIndex;
                        // lastDateTime is reset to DateTime.MaxValue before each search load.
                        curst.lastDateTime = DateTime.MaxValue;
                        switch (option)
                        {
                            case (int)STtype.UserName:
                            case (int)STtype.TagName:
                                curst.Text = curst.textBox3.Text;
                                break;
                            // Option 10 shows the mute list in the tab instead of loading
                            // anything, so it returns before updateTimeLine starts.
                            case 10:
                                showMuteList((SearchTab)this.tabControl4.SelectedTab);
                                return;
                            // Option 11 titles the tab with listDrop's text and also stores that
                            // text as lastSearchTerm.
                            case 11:
                                curst.Text = curst.listDrop.Text;
                                curst.lastSearchTerm = curst.listDrop.Text;
                                break;
                            default:
                                curst.Text = curst.comboBox2.Text;
                                break;
                        }
                        break;
                    case (int)UpdType.MoreRead:
                        curst = (SearchTab)this.tabControl4.SelectedTab;
                        option = ((SearchTab)this.tabControl4.SelectedTab).comboBox2.SelectedIndex;
                        // MoreRead clears the tab's table first unless MoreReadNotClear is set;
                        // with that setting, older rows are kept.
                        if (!settingData.MoreReadNotClear)
                        {
                            curst.tabTimeLine.Clear();
                        }

                        switch (option)
                        {
                            // With no search type selected, the tab title depends on moreReadType:
                            // 1 gives "TlMore", and any other value gives "MnMore".
                            case -1:
                                if (curst.moreReadType == 1)
                                {
                                    curst.Text = "TlMore";
                                }
                                else
                                {
                                    curst.Text = "MnMore";
                                }
                                break;
                            case 10:
                                return;
                        }

                        break;
                }
                updateDelegate = new updateDataDelegateOrigin(updateTimeLine);
                iAsyncResult = updateDelegate.BeginInvoke(type, option, null, null);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the tab's table from MuteUserList, one row per entry. The status line is a
        /// fixed heading followed by the user's last status and mute date.
        /// ToArray(typeof(muteInfo)) throws if the list holds anything other than muteInfo.
        /// </summary>
        private void showMuteList(SearchTab searchTab)
        {
            searchTab.tabTimeLine.Rows.Clear();
            foreach (muteInfo mi in (muteInfo[])this.MuteUserList.ToArray(typeof(muteInfo)))
            {
                DataRow dr = searchTab.tabTimeLine.NewRow();
                dr["Name"] = mi.userName;
                dr["ScreenName"] = mi.userName;
                dr["Status"] = "ミュート時ののつぶやき\r\n" + mi.lastStatus;
                dr["StatusOrigin"] = mi.lastStatus;
                dr["Time"] = mi.muteDate;
                searchTab.tabTimeLine.Rows.Add(dr);
            }
            searchTab.dataGridView3.DataSource = searchTab.tabTimeLine;
            bandWidth(searchTab.dataGridView3);
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // 設定ファイル読込(無いか読めなければ既定値)
            try
            {
                // Settings are read as UTF-8 XML. Any failure, such as a missing file or bad XML,
                // falls back to a new Setting with its defaults.
                using (System.IO.StreamReader sr = new System.IO.StreamReader(SettingFile, Encoding.UTF8))
                {
                    settingData = (Setting)new System.Xml.Serialization.XmlSerializer(typeof(Setting)).Deserialize(sr);
                }
            }
            catch
            {
                settingData = new Setting();
            }

            // テーブル作成
            timelineDt = new DataTable();
            timelineMn = new DataTable();
            timelineSc = new DataTable();
            clearDt = new DataTable();
            deletedStatus = new DataTable();
            foreach (DataTable dt in new DataTable[] { timelineDt, timelineMn, timelineSc, clearDt, deletedStatus })
            {
                // All five tables get identical columns. otw_OnRecieve relies on this when it
                // copies rows between tables by column index.
                makeColumns(dt);
            }

            // アカウント、ミュート、保存タブ
            UserList = new ArrayList(settingData.memberCollection ?? new Members[0]);
            settingData.memberCollection = (Members[])UserList.ToArray(typeof(Members));
            MuteUserList = new ArrayList(settingData.muteUserList);
            foreach (TabInfo ti in settingData.SavedTabInfo)
            {
                // Each saved tab gets the next key after tabListIndex's current value, and the tab
                // stores that key as SavedTabInfoNo.
                tabListIndex += 1;
                tabList.Add(tabListIndex, ti);

                SearchTab st = new SearchTab();
                SetSearchTabStatus(st);
                st.comboBox2.SelectedIndex = ti.lastSearchIndex;
                st.textBox3.Text = ti.lastSearchTarm;
                // Types below 2 take the saved search term as the tab title; other types use the
                // combo box text.
                st.Text = ti.lastSearchIndex < 2 ? ti.lastSearchTarm : st.comboBox2.Text;
                st.SavedTab = true;
                st.SavedTabInfoNo = tabListIndex;
                tabControl4.TabPages.Add(st);
            }

            // 設定値を画面へ(tabControl1_SelectedIndexChangedの逆)
            numericUpDown3.Value = settingData.tlCount;
            numericUpDown1.Value = settingData.tlTimer;
            numericUpDown2.Value = settingData.mnTimer;
            checkBox1.Checked = settingData.useCash;
            // The handler is detached while the value is set, so loading the settings does not
            // open the confirmation dialog or start an image reload.
            checkBox2.CheckedChanged -= checkBox2_CheckedChanged;
            checkBox2.Checked = settingData.viewIcon;
            checkBox2.CheckedChanged += checkBox2_CheckedChanged;
            textBox4.Text = settingData.retweetMark;
            smtpServerText.Text = settingData.smtpServer;
            useTLMail.Checked = settingData.useMailSendTimeLine;
            useMnMail.Checked = settingData.useMailSendMentions;
            userIDText.Text = settingData.smtpUser;
            passwordText.Text = settingData.smtpPass;
            mailFilterText.Text = settingData.useMailSendTimeLineFilter;
            mailTimeSpan.Value = settingData.mailMargin;
            sendToAddrText.Text = settingData.mailSendTo;
            usePbS.Checked = settingData.usePopBeforeSmtp;
            portNumber.Value = settingData.smtpServerPort;
            fromAddr.Text = settingData.fromAddr;
            popServer.Text = settingData.popServer;
            popPortNo.Value = settingData.popServerPort;
            useSmtpAuth.Checked = settingData.useSmtpAuth;
            checkBox3.Checked = settingData.autoReload;
            checkBox4.Checked = settingData.updateShowMainWindow;
            chkLogWrite.Checked = settingData.logWrite;
            FooterText.Text = settingData.constHushTag;
            nameVisibleList.SelectedIndex = settingData.nameVisibleType;
            MoreReadCheck.Checked = settingData.MoreReadNotClear;
            showClientCheck.Checked = settingData.showClientName;
            ShowUserReTweet.Checked = settingData.ShowUserReTweet;
            InReplyToRT.Checked = settingData.InReplyToRT;
            jpSearchCheck.Checked = settingData.jpSearchFlg;
            MensColorChg.Checked = settingData.MensColorChange;
            inTasnkTray.Checked = settingData.InTaskTray;
            fontChangeCheck.Checked = settingData.FontChange;
            fontTargetCheck.Checked = settingData.fontFormTarget;
            chgTcoModeChk.Checked = settingData.chgTcoMode;
            chgShortUrl.Checked = settingData.chgShortUrlMode;
            ViewSelection.Checked = settingData.ShowSelection;
            deleteEnable.Checked = settingData.deleteEnable;
            rtViewSource.Checked = settingData.retweetSourceDisp;
            logMaxLineN.Value = settingData.logMaxTL;
            scMaxLineN.Value = settingData.logMaxSC;
            postEnterCheck.Checked = settingData.PostEnter;
            checkBox5.Checked = settingData.CheckVersion;
            // NG words are shown as one comma-separated string.
            NgWordText.Text = string.Join(",", settingData.NgWords);

            // ウインドウ、フォント、キー、タイトル
            this.Width = settingData.fWidth;
            this.Height = settingData.fHeight;
            splitContainer1.SplitterDistance = settingData.mainHeight;
            // iwidth is the icon column width: 24 when icons are shown, 0 when they are not.
            iwidth = settingData.viewIcon ? 24 : 0;
            defFont1 = dataGridView1.Font;
            defFontForm = this.Font;
            // The back* fields keep the font settings as they were loaded, separate from the
            // controls that may later change them.
            backFontChg = settingData.FontChange;
            backFontName = settingData.fontFamily;
            backFontSize = settingData.fontSize;
            backFontTarget = settingData.fontFormTarget;
            if (settingData.FontChange)
            {
                // All three grids share one font built from the settings. When fontFormTarget is
                // set, the form changes only its font family and keeps its own size.
                chgFont1 = new Font(settingData.fontFamily, settingData.fontSize, FontStyle.Regular, defFont1.Unit);
                dataGridView1.Font = chgFont1;
                dataGridView2.Font = chgFont1;
                c1FlexGrid1.Font = chgFont1;
                if (settingData.fontFormTarget)
                {
                    chgFontForm = new Font(settingData.fontFamily, defFontForm.Size, FontStyle.Regular, defFont1.Unit);
                    this.Font = chgFontForm;
                }
            }
            // An empty configured key or secret falls back to the built-in default pair.
            consKey = settingData.ConsumarKey.Length > 0 ? settingData.ConsumarKey : defConsKey;
            consSecret = settingData.ConsumarSecret.Length > 0 ? settingData.ConsumarSecret : defConsSecret;
            // TitleBarDisp is a format string: {0} is empty here and becomes "(name)" below when
            // more than one account exists.
            this.Text = string.Format(settingData.TitleBarDisp, string.Empty);
            verLabel.Text = "Ver." + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            foreach (C1FlexGrid grid in new C1FlexGrid[] { dataGridView1, dataGridView2, c1FlexGrid1 })
            {
                // Each grid gets a fixed light-red RowColor style and a MensStye style whose
                // colour comes from the mensColor name.
                grid.Styles.Add("RowColor");
                grid.Styles["RowColor"].BackColor = Color.FromArgb(0xFF, 222, 222);
                grid.Styles.Add("MensStye");
                grid.Styles["MensStye"].BackColor = Color.FromName(settingData.mensColor);
            }
            // CreateDirectory does nothing when the directory already exists.
            System.IO.Directory.CreateDirectory(imageDirectory);
            System.IO.Directory.CreateDirectory(settingData.logDirectory);

            // 接続クラス
            otw = new oAuthLib.oAuthTwitter();
            otw_s = new oAuthLib.oAuthTStream(otw);
            otw_s.OnRecieve += otw_s_OnRecieve;
            otw_s.OnDataOff += otw_s_OnDataOff;
            loadPlugins();

            // 前回のアカウントを選択
            comboBox1.DataSource = settingData.memberCollection;
            // A saved index outside the current account list selects no account. Form1_Activated
            // then skips the initial loads and the stream.
            if (settingData.membersIndex >= 0 && settingData.membersIndex < settingData.memberCollection.Length)
            {
                comboBox1.SelectedIndex = settingData.membersIndex;
                Members m = (Members)comboBox1.SelectedValue;
                curName = m.screen_name;
                curToken = m.token;
                curTokenSec = m.tokensecret;
                // The first activation opens the user stream with these keys, as an account change does.
                otw.ConsumerKey = consKey;
                otw.ConsumerSecret = consSecret;
                otw.Token = curToken;
                otw.TokenSecret = curTokenSec;
                if (settingData.memberCollection.Length > 1)
                {
                    this.Text = string.Format(settingData.TitleBarDisp, "(" + curName + ")");
                }
            }
            else
            {
                comboBox1.SelectedIndex = -1;
            }

            // トレイアイコン
            defIcon = SystemIcons.Application;
            updIcon = SystemIcons.Information;
            notifyIcon1.Icon = defIcon;

            // Form1_Activatedで初回処理を行う
            fstFlg = false;
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            // Shows the remaining characters out of 140. A 150-character text shows -10.
            this.toolStripStatusLabel1.Text = (140 - this.textBox1.Text.Length).ToString();
            // Once the text no longer contains "@" plus replyName, the reply target is dropped, so
            // the next post is no longer sent as a reply.
            if (this.replyId.Length > 0)
            {
                if (this.textBox1.Text.Contains("@" + this.replyName) == false)
                {
                    this.replyName = string.Empty;
                    this.replyId = string.Empty;
                }
            }
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            // Turning icons on asks for confirmation first. Cancelling sets Checked back to false,
            // which runs this handler again through the else branch, so iwidth ends at 0.
            if (checkBox2.Checked)
            {
                if (MessageBox.Show(this, "画像を読込みます。変更後、しばらく固まる場合がありますが、よろしいですか？", "確認",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button1) != System.Windows.Forms.DialogResult.OK)
                {
                    this.iwidth = 0;
                    checkBox2.Checked = false;
                    return;
                }
                this.iwidth = 24;
                if (this.timelineDt != null)
                {
                    // Both tables are loaded in the background. The two calls compete for
                    // accessFlg, so the second waits, for up to 60 seconds, until the first
                    // releases it.
                    updateImageDelegate uid = new updateImageDelegate(this.reloadImage);
                    uid.BeginInvoke(this.timelineDt, null, null);
                }
                if (this.timelineMn != null)
                {
                    updateImageDelegate uid = new updateImageDelegate(this.reloadImage);
                    uid.BeginInvoke(this.timelineMn, null, null);
                }
            }
            else
            {
                this.iwidth = 0;
            }
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs gridUpdate on the UI thread. Any failure is reported in the status bar instead of
        /// being thrown.
        /// </summary>
        private void simpleUpd(C1FlexGrid targetGrd)
        {
            dataGridChangeDelegate dcgt = new dataGridChangeDelegate(gridUpdate);
            try
            {
                // The grid is bound again to the table it already shows.
                this.Invoke(dcgt, new object[] { targetGrd, (DataTable)targetGrd.DataSource });
            }
            catch
            {
                statusMessage("画面更新でエラーが発生しました");
            }
        }

        /// <summary>
        /// Adds a row to its grid unless its author is muted or its text contains an NG word; such
        /// rows are deleted instead. A row whose Id string is already in dt is ignored. New rows
        /// from the timeline or mentions may queue a mail line. Every table then has its hold count
        /// shown and timelineDt and timelineSc are trimmed to their configured limits.
        /// </summary>
        private void GridAddRow(C1FlexGrid fx, DataTable dt, DataRow dr)
        {
            if (!CheckMute(dr["ScreenName"].ToString()) && !CheckNG(dr["StatusOrigin"].ToString()))
            {
                // The duplicate test is a DataTable.Select on Id; a row with Id 123 is looked up
                // as Id='123'.
                if (dt.Select("Id='" + dr["Id"].ToString() + "'").Length == 0)
                {
                    dataGridAddRow addDagDlg = new dataGridAddRow(iGridAddRow);
                    try
                    {
                        // The row is added to its own table, dr.Table, on the UI thread. dt is
                        // used only for the duplicate test and the mail and colour checks.
                        this.Invoke(addDagDlg, new object[] { fx, dr.Table, dr });
                    }
                    catch
                    {
                        statusMessage("画面更新でエラーが発生しました");
                    }

                    if (dt == this.timelineDt || dt == this.timelineMn)
                    {
                        bool isMention = dt == this.timelineMn;
                        if (CheckMute(dr["ScreenName"].ToString()) == false)
                        {
                            //メール送信追加(時間の都合で複雑な条件式に・・・)
                            if (settingData.useMailSendTimeLine || (settingData.useMailSendMentions && isMention == true))
                            {
                                // Rows from the current account are never mailed.
                                if (dr["ScreenName"].Equals(curName) == false)
                                {
                                    string[] mailFilters = settingData.useMailSendTimeLineFilter.Split(',');
                                    bool mailFlg = false;
                                    // With mention mail on, every mention is mailed. Any other row
                                    // is mailed only if a filter word appears in its Status or in
                                    // "@@" plus its Name.
                                    if (settingData.useMailSendMentions && isMention == true)
                                    {
                                        mailFlg = true;
                                    }
                                    else
                                    {
                                        string sendStr = dr["Status"].ToString();
                                        // An empty filter setting splits into one empty word, and
                                        // IndexOf("") returns 0, so every row matches.
                                        foreach (string filterWord in mailFilters)
                                        {
                                            if (sendStr.IndexOf(filterWord) >= 0)
                                            {
                                                mailFlg = true;
                                                break;
                                            }
                                            string fromStr = "@@" + dr["Name"].ToString();
                                            if (fromStr.IndexOf(filterWord) >= 0)
                                            {
                                                mailFlg = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (mailFlg)
                                    {
                                        string sendText = string.Format(settingData.mailMessageLineTemplate, dr["Name"], dr["Status"], dr["Time"]);
                                        if (isMention)
                                        {
                                            mSendMentions.Add(sendText);
                                        }
                                        else
                                        {
                                            mSendTline.Add(sendText);
                                        }
                                    }
                                }
                            }
                        }
                        // This is called after every timeline or mention add. SendMeilFunc decides
                        // on its own whether anything is sent now.
                        SendMeilFunc();
                    }
                    if (dt == this.timelineMn)
                    {
                        // tabColorDraw is set only for rows added to the mentions table.
                        this.tabColorDraw = true;
                    }

                    // The status text is cleared first and then set only when the row belongs to
                    // one of the *Cpy hold tables, showing that table's row count.
                    statusMessage2(string.Empty);
                    if (dr.Table == this.timelineDtCpy)
                    {
                        statusMessage2(string.Format("{0}表示保留件数({1})", "Home", this.timelineDtCpy.Rows.Count));
                    }
                    if (dr.Table == this.timelineMnCpy)
                    {
                        statusMessage2(string.Format("{0}表示保留件数({1})", "Mentions", this.timelineMnCpy.Rows.Count));
                    }
                    if (dr.Table == this.timelineScCpy)
                    {
                        statusMessage2(string.Format("{0}表示保留件数({1})", "Search", this.timelineScCpy.Rows.Count));
                    }

                    if (dr.Table == this.timelineDt)
                    {
                        // deleteRow is invoked once per pass until the table is back within
                        // logMaxTL. A logMaxTL of 0 or less means no limit.
                        while (dr.Table.Rows.Count > settingData.logMaxTL && settingData.logMaxTL > 0)
                        {
                            updateImageDelegate dtRetTL = new updateImageDelegate(this.deleteRow);
                            this.Invoke(dtRetTL, new object[] { dr.Table });
                        }
                    }
                    if (dr.Table == this.timelineSc)
                    {
                        // For search rows, a logMaxSC of 0 or less stops the method here instead
                        // of trimming.
                        while (dr.Table.Rows.Count > settingData.logMaxSC)
                        {
                            if (settingData.logMaxSC > 0)
                            {
                                updateImageDelegate dtRetSC = new updateImageDelegate(this.deleteRow);
                                this.Invoke(dtRetSC, new object[] { dr.Table });
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                dr.Delete();
            }
        }

        /// <summary>
        /// Sends the queued lines as one mail, at most once per mailMargin minutes, when
        /// checkMailTime allows it and something is queued. With mailMargin 10 and the last send 9
        /// minutes ago, nothing happens.
        /// </summary>
        private void SendMeilFunc()
        {
            if (settingData.useMailSendTimeLine || settingData.useMailSendMentions)
            {
                if (lastMailSendTime.AddMinutes(settingData.mailMargin) < System.DateTime.Now)
                {
                    if (checkMailTime())
                    {
                        if (mSendTline.Count > 0 || mSendMentions.Count > 0)
                        {
                            string sendText = string.Empty;
                            StringBuilder timelineLines = new StringBuilder();
                            foreach (string line in (string[])mSendTline.ToArray(typeof(string)))
                            {
                                timelineLines.Append(line);
                            }
                            StringBuilder mentionLines = new StringBuilder();
                            foreach (string line in (string[])mSendMentions.ToArray(typeof(string)))
                            {
                                mentionLines.Append(line);
                            }
                            string timelineSection = string.Empty;
                            string mentionSection = string.Empty;
                            // A section whose list is empty stays an empty string, so the template
                            // gets only the sections that have lines.
                            if (timelineLines.Length > 0)
                            {
                                timelineSection = string.Format(settingData.mailMessageTimeLineTemplate, timelineLines.ToString());
                            }
                            if (mentionLines.Length > 0)
                            {
                                mentionSection = string.Format(settingData.mailMessageMentionsTemplate, mentionLines.ToString());
                            }
                            sendText = string.Format(settingData.mailMessageTemplate, timelineSection, mentionSection);
                            // The queues are emptied and the clock reset only when MailSendSub
                            // reports success. After a failure the lines stay queued for the next
                            // attempt.
                            if (MailSendSub(sendText))
                            {
                                mSendTline = new ArrayList();
                                mSendMentions = new ArrayList();

                                lastMailSendTime = System.DateTime.Now;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true on the first NG word found as a substring of the text. An empty word
        /// matches every text, because Contains("") is true. With no words configured, the result
        /// is false.
        /// </summary>
        private bool CheckNG(string ngCheck)
        {
            bool rtnFlg = false;
            if (settingData.NgWords.Length > 0)
            {
                foreach (string tstr in this.settingData.NgWords)
                {
                    if (ngCheck.Contains(tstr))
                    {
                        rtnFlg = true;
                        break;
                    }
                }
            }
            else
            {
                return false;
            }
            return rtnFlg;
        }

        private void iGridAddRow(C1FlexGrid fx, DataTable dt, DataRow dr)
        {
            // The add and AcceptChanges happen under the rows' SyncRoot, and AcceptChanges leaves
            // the new row Unchanged.
            lock (dt.Rows.SyncRoot)
            {
                dt.Rows.Add(dr);
                dt.AcceptChanges();
            }

            // With ShowSelection on, the grid scrolls to the row below the current selection, or
            // to the selection itself when it is the last row.
            if (settingData.ShowSelection)
            {
                if (fx.Selection.r1 + 1 < fx.Rows.Count)
                {
                    fx.ShowCell(fx.Selection.r1 + 1, -1);
                }
                else
                {
                    fx.ShowCell(fx.Selection.r1, -1);
                }
            }
            // DoEvents lets the grid repaint before control returns to the caller.
            Application.DoEvents();
        }

        /// <summary>
        /// Rebinds the grid and reapplies column widths. When icons are on, image loading starts on
        /// a pool thread; when chgShortUrlMode is on, link expansion also starts there. Both work
        /// on the table the grid now shows.
        /// </summary>
        private void gridUpdate(C1FlexGrid grid, DataTable dataSource)
        {
            grid.DataSource = dataSource;

            bandWidth(grid);
            if (this.settingData.viewIcon)
            {
                if ((DataTable)grid.DataSource != null)
                {
                    updateImageDelegate uid = new updateImageDelegate(this.reloadImage);
                    uid.BeginInvoke((DataTable)grid.DataSource, null, null);
                }
            }
            if (settingData.chgShortUrlMode)
            {
                if ((DataTable)grid.DataSource != null)
                {
                    updateImageDelegate uid = new updateImageDelegate(this.changeShortUrlAll);
                    uid.BeginInvoke((DataTable)grid.DataSource, null, null);
                }
            }
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Removes the selected account from UserList, rebuilds memberCollection from it, and
            // rebinds the combo box to the new array. Nothing happens when no account is selected.
            if (comboBox1.SelectedIndex >= 0)
            {
                UserList.RemoveAt(comboBox1.SelectedIndex);
                settingData.memberCollection = (Members[])this.UserList.ToArray(typeof(Members));
                comboBox1.DataSource = this.settingData.memberCollection;
            }
        }
    }
}
