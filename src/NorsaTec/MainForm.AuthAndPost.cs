/*
 * Authorizes accounts through an OAuth PIN flow, posts text or pictures, and refreshes whichever
 * timeline, search or plugin tab is selected. button2_Click gets a request token and opens the
 * authorization page, then button3_Click trades the PIN for an access token and stores the account
 * in UserList and settingData. button1_Click either posts the picture or routes the text and
 * reload work by the selected tab of tabControl4, with connectRetrying guarding re-entry into the
 * stream connection. The message helpers marshal status and dialog text onto the UI thread through
 * Invoke.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using C1.Win.C1FlexGrid;
using oAuthLib;
using Newtonsoft.Json;

namespace NorsaTec
{
    public partial class MainForm : Form
    {
        private void button2_Click(object sender, EventArgs e)
        {
            // Token and secret are cleared so the authorization link is requested with only the
            // consumer credentials; the request token it returns is read back from otw afterwards.
            otw.ConsumerKey = consKey;
            otw.ConsumerSecret = consSecret;
            otw.Token = string.Empty;
            otw.TokenSecret = string.Empty;
            string URL = string.Empty;

            try
            {
                URL = ServiceUrl.Replace(otw.AuthorizationLinkGet());
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "認証URL取得に失敗しました\r\n---\r\n" + ex.ToString(), "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;
            }
            // The request token is kept in tmpToken/tmpTokenSec, and the PIN box and button3 are
            // enabled only once the link was obtained.
            tmpToken = otw.Token;
            tmpTokenSec = otw.TokenSecret;
            button3.Enabled = true;
            textBox2.Enabled = true;
            try
            {
                Process.Start(URL);
            }
            catch (Exception)
            {
                // If the browser cannot be launched, the URL is shown in the dialog so the user
                // can open it by hand.
                MessageBox.Show(this, "認証URL起動に失敗しました。URL=" + URL, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            try
            {
                // The PIN is trimmed and exchanged together with the request token still held in
                // otw.Token; on success otw carries the access token and screen_name used below.
                otw.AccessTokenGetWithPIN(textBox2.Text.Trim(), otw.Token);


                // 取得したので、ユーザリストに加える
                // いったん、同じ名前が来たら削除して、登録しなおし

                foreach (Members item in UserList.ToArray(typeof(Members)))
                {
                    if (item.screen_name.Equals(otw.screen_name))
                    {
                        UserList.Remove(item);
                    }
                }

                Members info = new Members();
                info.screen_name = otw.screen_name;
                info.token = otw.Token;
                info.tokensecret = otw.TokenSecret;
                UserList.Add(info);
                settingData.memberCollection = (Members[])UserList.ToArray(typeof(Members));

                comboBox1.DataSource = settingData.memberCollection;
                comboBox1.SelectedIndex = settingData.memberCollection.Length - 1;

                // 追加したので、カレント値を無効にしてタイムライン読み込みを実施
                curName = string.Empty;
                this.tabControl1_SelectedIndexChanged(sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "認証処理に失敗しました\r\n----\r\n" + ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // フォーム初期化
                button3.Enabled = false;
                textBox2.Text = string.Empty;
                textBox2.Enabled = false;
            }
        }
        /// <summary>
        /// タグ文字列を削除
        /// </summary>
        /// <param name="text">対象文字</param>
        /// <returns>タグ削除後文字</returns>
        protected string getText(string text)
        {
            // Lazy match removes each tag separately, and Singleline lets a tag span line breaks;
            // for example "<b>hi</b>" becomes "hi".
            Regex regTag = new Regex("<.*?>", RegexOptions.Singleline);
            text = regTag.Replace(text, "");

            return text;
        }

        public bool PostMedia(out string result, Dictionary<string, string> parameters, Dictionary<string, byte[]> media)
        {
            // On failure false is returned and result carries the exception message instead of the
            // response text.
            try
            {
                result = this.otw.oAuthWebRequestParams(oAuthLib.oAuthTwitter.Method.POST, "https://upload.twitter.com/1/statuses/update_with_media.json", parameters, media, "multipart/form-data");
            }
            catch (Exception e)
            {
                result = e.Message;
                return false;
            }
            return true;
        }

        private void postPic()
        {
            // A client is built from the credentials currently loaded in otw, so the picture is
            // posted for that account.
            SolreRex.VS2010_Twitter twitter = new SolreRex.VS2010_Twitter(otw.ConsumerKey, otw.ConsumerSecret, otw.Token, otw.TokenSecret);
            try
            {
                // Text and the picture's Tag string go out together; textBox1 is cleared only when
                // Tweet does not throw.
                twitter.Tweet(textBox1.Text, uploadPicture.Tag.ToString());
                textBox1.Text = string.Empty;
                uploadPicture_DoubleClick(sendToAddrText, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Failures are only written to the console, so the text and picture stay for
                // another attempt.
                Console.WriteLine(ex.Message);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // A loaded picture takes priority: the text is posted with it and no reload takes
            // place.
            if (uploadPicture.Image != null)
            {
                postPic();
            }
            else
            {
                // The tab change handler runs first, so the current account and tokens are set
                // before any post.
                tabControl1_SelectedIndexChanged(sender, e);

                if (tabControl4.SelectedTab is NorsaTecIPlugin.IWNTwitTab)
                {
                    string methodURI = ((NorsaTecIPlugin.IWNTwitTab)tabControl4.SelectedTab).PostClickAction(textBox1.Text);

                    // An empty string from the plugin means it needs no post; otherwise the
                    // PostTwitter result is handed back to it.
                    if (methodURI.Length > 0)
                    {
                        ((NorsaTecIPlugin.IWNTwitTab)tabControl4.SelectedTab).EndPostAction(PostTwitter(methodURI, curToken, curTokenSec));
                    }
                }
                else
                {
                    // Presses raised from textBox1 itself skip posting and only reload; blank text
                    // also skips posting.
                    if (sender != textBox1 &&
                        textBox1.Text.Trim().Length > 0)
                    {
 
                        // Over 140 characters the user must confirm; Cancel ends the click with
                        // nothing sent.
                        if (textBox1.Text.Length > 140 &&
                          MessageBox.Show(this, "メッセージが140文字を超過しています。送信しますか？", "確認",
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) != DialogResult.OK)
                        {
                            return;
                        }
                        toolStripStatusLabel1.Text = "送信中・・・";
                        // DoEvents repaints the status label, and breakFlg is checked afterwards
                        // so events handled during it can still stop the post.
                        Application.DoEvents();

                        if (this.breakFlg == true)
                        {
                            return;
                        }
                        if (PostTwitter(textBox1.Text.Trim(), this.curToken, this.curTokenSec))
                        {
                            // The text is kept when posting fails so it can be resent.
                            textBox1.Text = string.Empty;
                        }
                        toolStripStatusLabel1.Text = string.Empty;

                        // Without autoReload the click ends after posting; with it, control falls
                        // through to the reload below.
                        if (!settingData.autoReload)
                        {
                            return;
                        }
                    }

                    // When tabPage3 is selected the view switches to tabPage1 before reloading.
                    if (tabControl4.SelectedTab.Name.Equals(tabPage3.Name))
                    {
                        tabControl4.SelectedTab = tabPage1;
                    }

                    if (tabControl4.SelectedTab.Name.Equals(tabPage2.Name))
                    {
                        // connectRetrying is set for the whole fetch-and-connect sequence and
                        // cleared in finally, so a second click cannot start another connection
                        // while one is being made.
                        if (!otw.Connecting && !connectRetrying)       // streamコネクト中は駄目
                        {
                            try
                            {
                                this.connectRetrying = true;
                                // Both timelines are fetched before the stream starts, so the
                                // stream continues from the newest posts.
                                this.getTline(0);               // 手動での更新時はAPI制限を顧みずに最新を取りに行く
                                this.getTline(1);
                                otw.startOAuthWebStream(@"https://userstream.twitter.com/1.1/user.json", "");
                            }
                            catch (Exception ) 
                            {
                            }
                            finally
                            {
                                this.connectRetrying = false;
                            }
                        }
                    }
                    else if (tabControl4.SelectedTab is SearchTab)
                    {
                        SearchTab st = (SearchTab)tabControl4.SelectedTab;
                        // autoLine is kept only if the mode and term match the previous search:
                        // index 0 with type 1 and the term minus "@", index 1 with type 2, index
                        // 11 with type 11 and the list name. For example, index 0 with "@abc",
                        // lastSearchType 1 and lastSearchTerm "abc" keeps it.
                        bool resetAuto = true;
                        if (st.comboBox2.SelectedIndex == 0 ||
                            st.comboBox2.SelectedIndex == 1 ||
                            st.comboBox2.SelectedIndex == 11)
                        {
                            if (st.autoLine)
                            {
                                if ((st.comboBox2.SelectedIndex == 0 && st.lastSearchType == 1 && st.textBox3.Text.Replace("@", string.Empty).Equals(st.lastSearchTerm)) ||
                                    (st.comboBox2.SelectedIndex == 1 && st.lastSearchType == 2 && st.textBox3.Text.Equals(st.lastSearchTerm)) ||
                                    (st.comboBox2.SelectedIndex == 11 && st.lastSearchType == 11 && st.lastListName.Equals(st.lastSearchTerm)))
                                {
                                    resetAuto = false;
                                }
                            }
                        }

                        if (resetAuto)
                        {
                            st.autoLine = false;
                        }

                        // Modes 0 and 1 need a term; the error dialog appears only if the box is
                        // enabled, but the search is abandoned either way.
                        if (st.textBox3.Text.Trim().Length == 0 && st.comboBox2.SelectedIndex < 2 )
                        {
                            if (st.textBox3.Enabled)
                            {
                                MessageBox.Show(this, "検索条件を入力してください", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                            }
                            return;
                        }
                        else
                        {
                            if (st.comboBox2.SelectedIndex == 11)
                            {
                                // A list is only accepted once its text contains "/".
                                if (st.listDrop.Text.IndexOf("/") < 0)
                                {
                                    MessageBox.Show(this, "リスト名を選択してください", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                    return;
                                }
                            }
                            else
                            {
                                // Mode 0 ensures the term starts with "@", so "abc" becomes
                                // "@abc".
                                if (st.comboBox2.SelectedIndex == 0 &&
                                    st.textBox3.Text.IndexOf("@") != 0)
                                {
                                    st.textBox3.Text = "@" + st.textBox3.Text;
                                }
                                // Both the "@" form and the bare form go into history, so "@abc"
                                // adds "@abc" and "abc", each only once.
                                if (!settingData.searchHistory.Contains(st.textBox3.Text))
                                {
                                    settingData.searchHistory.Add(st.textBox3.Text);
                                }

                                if (!settingData.searchHistory.Contains(st.textBox3.Text.Replace("@", string.Empty)))
                                {
                                    settingData.searchHistory.Add(st.textBox3.Text.Replace("@", string.Empty));
                                }

                                st.textBox3.AutoCompleteCustomSource = settingData.searchHistory;
                            }
                        }

                        getTline((int)UpdType.Search);
                    }
                    else
                    {
                        // Same guarded fetch-and-connect sequence as for tabPage2, applied to the
                        // remaining tabs.
                        if (!otw.Connecting && !connectRetrying)       // streamコネクト中は駄目
                        {
                            try
                            {
                                connectRetrying = true;
                                this.getTline(0);               // 手動での更新時はAPI制限を顧みずに最新を取りに行く
                                this.getTline(1);
                                otw.startOAuthWebStream(@"https://userstream.twitter.com/1.1/user.json", "");
                            }
                            catch
                            {
                                // TLタブ以外の場合などでは、Connecting=trueでも正当な状況があり得るのでスルーする
                            }
                            finally
                            {
                                this.connectRetrying = false;
                            }
                        }

                    }

                }
            }
        }

        private void showMessage(string message)
        {
            writeMessage wMsg = internalShowMessage;
            try
            {
                // Invoke runs the dialog on the UI thread and blocks the caller until it is
                // closed; if that fails, the text falls back to a status bar notice.
                this.Invoke(wMsg, new object[] { message });
            }
            catch
            {
                statusMessage("画面更新でエラーが発生しました");
            }
        }

        internal void internalShowMessage(string message)
        {
            MessageBox.Show(this, message, "Message", MessageBoxButtons.OK,
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }

        private void statusMessage(string message)
        {
            try
            {
                writeMessage wMsg = internalStatusMessage;
                // Any failure in marshalling is swallowed, so a status update never breaks the
                // calling thread.
                this.Invoke(wMsg, new object[] { message });
            }
            catch { }
        }

        internal void internalStatusMessage(string message)
        {
            toolStripStatusLabel1.Text = message;
            // DoEvents forces the label to repaint at once even while the UI thread stays busy.
            Application.DoEvents();
        }

        private void statusMessage2(string message)
        {
            try
            {
                writeMessage wMsg = internalStatusMessage2;
                this.Invoke(wMsg, new object[] { message });
            }
            catch { }
        }

        internal void internalStatusMessage2(string message)
        {
            toolStripStatusLabel2.Text = message;

            // Non-empty messages are also echoed to the console; an empty one just clears the
            // label.
            if (message.Length > 0)
            {
                Console.WriteLine(message);
            }
        }

        // 文字列置換
        private string twEnc(string p)
        {
            string rtn = p;

            // http://dev.twitter.com/pages/intents_guide
            // http://en.wikipedia.org/wiki/Percent-encoding            
            rtn = rtn.Replace("%", "%25");
            rtn = rtn.Replace("@", "%40");
            rtn = rtn.Replace(" ", "%20");
            rtn = rtn.Replace("!", "%21");
            rtn = rtn.Replace("#", "%23");
            rtn = rtn.Replace("$", "%24");
            rtn = rtn.Replace("&", "%26");
            rtn = rtn.Replace("'", "%27");
            rtn = rtn.Replace("(", "%28");
            rtn = rtn.Replace(")", "%29");
            rtn = rtn.Replace("*", "%2A");
            rtn = rtn.Replace("+", "%2B");
            rtn = rtn.Replace(",", "%2C");
            rtn = rtn.Replace("/", "%2F");
            rtn = rtn.Replace(":", "%3A");
            rtn = rtn.Replace(";", "%3B");
            rtn = rtn.Replace("=", "%3D");
            rtn = rtn.Replace("?", "%3F");

            return rtn;
        }

        /// <summary>
        /// 従来のタイムライン取得
        /// </summary>
        /// <param name="type"></param>
        private void getTimelineClassic(int type)
        {
        }

    }
}
