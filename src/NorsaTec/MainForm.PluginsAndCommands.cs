/*
 * Connects the main form's menus, keys and grids to Twitter requests and tab management. Plugin
 * tabs are loaded from an assembly path and class name, then call back into the itab_ handlers.
 * Those handlers reach getWebTwitter either directly or on a pool thread, and the pool-thread path
 * returns each result through the tab under a GUID key. getWebTwitter copies the current account's
 * consumer and token values onto the shared otw client before each request, and the retry loops
 * here give up early once breakFlg is set. Other handlers build search tabs for paging and auto
 * reload, change follow and favorite state, shorten URLs, hide to the tray, save settings on
 * close, and encrypt or decrypt strings with DES.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using oAuthLib;
using System.Data;
using System.Threading;
using System.Diagnostics;
using C1.Win.C1FlexGrid;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;
using System.Net;
using NorsaTecIPlugin;
using Newtonsoft.Json.Linq;

namespace NorsaTec
{
    /// <summary>
    /// メインフォーム
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// ハッシュタグ用プラグインを開く
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hashPlugsub_Click(object sender, EventArgs e)
        {
            // The parent item of the clicked hashtag menu item carries the plugin's load
            // information in its Tag, which OpenPluginTab reads.
            OpenPluginTab(SupportType.HashTag, sender);
        }

        /// <summary>
        /// プラグインをタブで開く
        /// </summary>
        /// <param name="supportType">サポート機能</param>
        /// <param name="sender">呼び出し元</param>
        private void OpenPluginTab(SupportType supportType, object sender)
        {
            //実行
            string pluginTag = ((ToolStripMenuItem)sender).OwnerItem.Tag.ToString();
            // The owner item's Tag holds "assemblyPath,className" and is split at the first comma,
            // so "plug.dll,Ns.Tab" gives path "plug.dll" and class "Ns.Tab". A Tag without a comma
            // makes IndexOf return -1, and Substring then throws.
            string path = pluginTag.Substring(0, pluginTag.IndexOf(","));
            string className = pluginTag.Substring(pluginTag.IndexOf(",")+1);

            //プラグイン発見
            Assembly asem = Assembly.LoadFrom(path);
            // CreateInstance returns null when the class name is not found in the assembly, and
            // the calls below then fail. The instance must be a tab page, because it is added to
            // tabControl4.
            IWNTwitTab it = (IWNTwitTab)asem.CreateInstance(className);

            //タブ作成
            tabControl4.TabPages.Add(it);
            // All five callbacks are attached before OpenAction, so the plugin can already call
            // back into the form while it opens.
            it.GetTwitter +=
            new NorsaTecIPlugin.IWNTwitTab.GetTwitterDelegate(itab_GetTwitter);
            it.PostTwitter +=
            new NorsaTecIPlugin.IWNTwitTab.PostTwitterDelegate(itab_PostTwitter);
            it.CloseTab +=
            new NorsaTecIPlugin.IWNTwitTab.SimpleDelegate(itab_CloseTab);
            it.GetTwitterNotSync +=
            new NorsaTecIPlugin.IWNTwitTab.GetTwitterDelegate(itab_GetTwitterNotSync);
            it.PostTwitterNotSync +=
            new NorsaTecIPlugin.IWNTwitTab.PostTwitterDelegate(itab_PostTwitterNotSync);
            // OpenAction receives the support type and the caption of the clicked menu item.
            it.OpenAction(supportType, ((ToolStripMenuItem)sender).Text);
            //作成したタブに移動
            tabControl4.SelectedTab = it;
        }

        /// <summary>
        /// 非同期送信呼び出し
        /// </summary>
        /// <param name="tab">タブ</param>
        /// <param name="url">送信先</param>
        /// <param name="param">パラメータ</param>
        /// <returns>紐付けキー</returns>
        private string itab_PostTwitterNotSync(IWNTwitTab tab, string url, string param)
        {
            // Adds a leading "?" unless the parameters already start with one. IndexOf != 0 also
            // covers -1, so "a=1" and "a=1?b" both get the prefix, and an empty string becomes
            // "?".
            if (param.IndexOf("?") != 0)
            {
                param = "?" + param;
            }

            // Returns a key at once; the response reaches the tab later through its
            // NotSyncWebDataReturns handler.
            return getWebTwitterNotSync(tab, oAuthTwitter.Method.POST, url, param);
        }

        /// <summary>
        /// 非同期取得呼び出し
        /// </summary>
        /// <param name="tab">タブ</param>
        /// <param name="url">取得先</param>
        /// <returns>紐付けキー</returns>
        private string itab_GetTwitterNotSync(IWNTwitTab tab, string url)
        {
            // A GET sends no separate parameter string, so any query must already be part of url.
            return getWebTwitterNotSync(tab, oAuthTwitter.Method.GET, url, string.Empty);
        }

        /// <summary>
        /// 非同期 API呼び出し
        /// </summary>
        /// <param name="tab">プラグインタブ</param>
        /// <param name="meth">API呼び出し方法</param>
        /// <param name="url">呼び出し先</param>
        /// <param name="param">パラメータ</param>
        /// <returns>紐付けキー</returns>
        private string getWebTwitterNotSync(IWNTwitTab tab, oAuthTwitter.Method meth, string url, string param)
        {
            //GUID取得
            string ret = Guid.NewGuid().ToString();

            //非同期呼び出し
            getTwitterDelegate gtd = new getTwitterDelegate(getWebTwitter);
            // The GUID is returned before the request finishes. The pool thread running
            // getWebTwitter passes the response back with the same GUID, so the plugin can match
            // each reply to its request.
            gtd.BeginInvoke(tab, meth, url, param, ret, null, null);

            //紐付けキーを返す
            return ret;
        }

        /// <summary>
        /// 非同期API受け取りメソッド（互換用）
        /// </summary>
        /// <param name="tab">プラグインタブ</param>
        /// <param name="meth">API呼び出し方法</param>
        /// <param name="url">呼び出し先</param>
        /// <param name="param">パラメータ</param>
        /// <param name="id">ID</param>
        private void getWebTwitter(IWNTwitTab tab, oAuthTwitter.Method meth, string url, string param, string id)
        {
            //Get Value
            string response = getWebTwitter(meth, url, param);

            //画面側に通知する
            NotSyncWebDataReturns nsw = new NotSyncWebDataReturns(tab.NotSyncWebDataReturns);
            // Invoke runs the tab's handler on the form's UI thread and blocks this pool thread
            // until the handler returns. An empty response means the request failed on every
            // attempt or was stopped by breakFlg.
            this.Invoke(nsw, new object[] { id, response });
        }

        /// <summary>
        /// ウインドウを閉じる
        /// </summary>
        /// <param name="tab"></param>
        /// <returns></returns>
        private bool itab_CloseTab(IWNTwitTab tab)
        {
            // Disposes the plugin's tab page, and true is always returned to the plugin.
            tab.Dispose();

            return true;
        }
        /// <summary>
        /// Twitter API 呼び出し
        /// </summary>
        /// <param name="meth">メソッド</param>
        /// <param name="url">アクセス先</param>
        /// <param name="param">送信データ</param>
        /// <returns>Web応答</returns>
        private string getWebTwitter(oAuthTwitter.Method meth, string url, string param)
        {
            //値セット
            otw.ConsumerKey = consKey;
            // The credentials are copied onto the shared otw client on every call, so each request
            // uses the current account's token.
            otw.ConsumerSecret = consSecret;
            otw.Token = curToken;
            otw.TokenSecret = curTokenSec;

            //Get Value
            bool ret = false;
            // cnt counts failed attempts.
            int cnt = 0;
            string response = string.Empty;
            // Attempts repeat at once. The first and second failures loop again, and the third
            // failure (cnt 3 > 2) returns an empty string. After any failure, breakFlg, which is
            // set on form close, also ends the loop with an empty string.
            while (!ret)
            {
                try
                {
                    // oAuthWebRequest itself puts the parameters of a POST on the URL.
                    response = otw.oAuthWebRequest(meth, url, param);
                    ret = true;
                }
                catch
                {
                    cnt++;
                    if (cnt > 2)
                    {
                        return string.Empty;
                    }
                    if (breakFlg)
                    {
                        return string.Empty;
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Twitter に投稿する
        /// </summary>
        /// <param name="tab">タブ</param>
        /// <param name="url">呼び出し先</param>
        /// <param name="param">パラメータ</param>
        /// <returns>Web応答</returns>
        private string itab_PostTwitter(IWNTwitTab tab, string url, string param)
        {
            // Uses the same "?" prefix rule as the asynchronous post, but this call blocks until
            // getWebTwitter returns.
            if (param.IndexOf("?") != 0)
            {
                param = "?" + param;
            }

            return getWebTwitter(oAuthTwitter.Method.POST, url, param);
        }

        /// <summary>
        /// Twitter 環境からデータを取得する
        /// </summary>
        /// <param name="tab">タブ</param>
        /// <param name="url">完全URL</param>
        /// <returns>Web応答</returns>
        private string itab_GetTwitter(IWNTwitTab tab, string url)
        {
            return getWebTwitter(oAuthTwitter.Method.GET, url, string.Empty);
        }

        /// <summary>
        /// Loads older entries. The oldest Id in the displayed grid, minus one, becomes max_id,
        /// either on the selected search tab or on a new search tab opened from the current
        /// timeline tab.
        /// </summary>
        private void mimore_Click(object sender, EventArgs e)
        {
            //データテーブル取得
            DataTable newdt = (DataTable)(tmpLine.DataSource);

            //最小値取得
            object newMinVal = newdt.Compute("Min(Id)", string.Empty);

            // Compute returns DBNull for an empty table, and that value is left as it is.
            // Otherwise a minimum Id of 1000 becomes 999, so max_id, which includes its own value,
            // does not fetch the oldest shown row again.
            if (newMinVal != DBNull.Value)
            {
                newMinVal = decimal.Parse(newMinVal.ToString()) - 1;
            }

            //検索タブで動作の場合
            if (tabControl4.SelectedTab is SearchTab)
            {
                SearchTab st = (SearchTab)tabControl4.SelectedTab;

                //Tl表示の場合
                if (st.moreReadType == 1 || st.moreReadType == 2)
                {
                    // moreReadType 1 and 2 mark tabs opened from tabPage1 or tabPage2, and those
                    // tabs page by max_id only.
                    if (newMinVal != null)
                    {
                        st.moreReadParam = "max_id=" + newMinVal.ToString();
                    }
                }
                else
                {
                    // Any other search tab is switched to type 3 and paged according to the kind
                    // of its last search.
                    st.moreReadType = 3;

                    // The page counter is advanced before it is used, so after page 1 the request
                    // asks for page 2.
                    st.lastSearchPage++;
                    switch (st.lastSearchType)
                    {
                        // Timeline-style results page by Id, like the branch above.
                        case 1://user
                        case 5://mentions
                        case 6://user_timeline
                        case 8://home_timeline
                        case 9://public_timeline
                        case 11://retweets_of_me
                        case 12://retweets_of_me
                            if (newMinVal != null)
                            {
                                st.moreReadParam = "max_id=" + newMinVal.ToString();
                            }
                            break;
                        // Search results page by page number.
                        case 3://search
                        case 10://search
                            st.moreReadParam = "page=" + st.lastSearchPage.ToString();
                            break;
                        // User lists page by the cursor stored in moreCursor.
                        case 4://ユーザー一覧
                        case 7://ユーザー一覧
                            st.moreReadParam = "cursor=" + st.moreCursor;
                            break;
                    }
                }
                // The parameters set above stay on the tab for the MoreRead update to use.
                getTline((int)UpdType.MoreRead);
            }
            else
            {
                //作成したタブを確認し新タブ作成
                SearchTab stab = new SearchTab();
                // Wires the grid and reload events and hides the grid before the tab is
                // customised.
                SetSearchTabStatus(stab);

                //非使用設定
                stab.dataGridView3.Visible = false;
                stab.textBox3.Text = string.Empty;
                stab.comboBox2.SelectedIndex = -1;

                if (newMinVal != null)
                {
                    stab.moreReadParam = "max_id=" + newMinVal.ToString();
                }

                // The source tab decides the type: tabPage1 gives 1 and tabPage2 gives 2. From any
                // other tab, moreReadType keeps the SearchTab default.
                if (tabControl4.SelectedTab == tabPage1)
                {
                    stab.moreReadType = 1;
                }
                else if (tabControl4.SelectedTab == tabPage2)
                {
                    stab.moreReadType = 2;
                }

                //セットして開く
                tabControl4.TabPages.Add(stab);
                tabControl4.SelectedTab = stab;

                // Runs the same MoreRead update as for an existing search tab, now on the newly
                // selected tab.
                getTline((int)UpdType.MoreRead);
            }
        }

        /// <summary>
        /// お気に入り登録／解除クリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fab_Click(object sender, EventArgs e)
        {
            // Any failure is swallowed without a message. This includes a missing or non-boolean
            // favorited value and an exception from postFromId.
            try
            {
                Row row = tmpLine.Rows[tmpLineNo];
                bool favd = (bool)row["favorited"];

                // Both the prompt wording and the action follow the row's current favorited flag.
                if (MessageBox.Show(this, "お気に入り" + (favd ? "解除" : "登録") + "してもよろしいですか？","確認",
                               MessageBoxButtons.OKCancel,MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button1) != DialogResult.OK)
                {
                    return;
                }

                // postFromId code 3 is used to remove a favorite, and code 2 to add one.
                if (favd)
                {
                    postFromId(3, tmpId);
                }
                else
                {
                    postFromId(2, tmpId);
                }
                // The local flag flips only after postFromId returns without throwing, so the grid
                // then shows the new state.
                row["favorited"] = !favd;
            }
            catch
            {

            }
        }
        /// <summary>
        /// ユーザーにフォローされてるか調べてメニューに追加
        /// </summary>
        private void getFollowerCheck()
        {
            // A Tag of 0 marks a context strip whose follow item has not been filled in yet.
            // setFollowItem sets the Tag to 1, so the lookup is done once per strip.
            if(tmpStrip == null || !tmpStrip.Tag.Equals(0))
            {
                return;
            }

            string url = "https://api.twitter.com/1.1/friendships/show.json";
            // The source is the logged-in account and the target is the selected user.
            // target.followed_by therefore tells whether the account follows the user, and
            // target.following tells whether the user follows back.
            string param = "?source_screen_name=" + curName + "&target_screen_name=" + tmpName;
            bool ret = false;
            int cnt = 0;
            bool fb = false;
            bool flw = false;
            while (!ret)
            {
                try
                {
                    string response = otw.oAuthWebRequest(oAuthTwitter.Method.GET, url + param, param);
                    // Success is recorded before parsing, so a malformed reply is not retried. The
                    // inner catch leaves both flags false.
                    ret = true;

                    JObject jObj = JObject.Parse(response);
                    try
                    {
                        if(getStringValue(jObj["relationship"]["target"], "followed_by").ToLower()
                            .Equals("true"))
                        {
                            fb = true;
                        }
                        if (getStringValue(jObj["relationship"]["target"], "following").ToLower()
                            .Equals("true"))
                        {
                            flw = true;
                        }
                    }
                    catch
                    {

                    }
                }
                catch
                {
                    cnt++;
                    // This loop uses the configurable retryCnt. With retryCnt 3, failures 1 to 3
                    // retry and the fourth failure gives up with a status message.
                    if (cnt > retryCnt)
                    {
                        statusMessage2("取得に失敗しました");
                        return;
                    }
                    statusMessage(string.Format("APIエラー、リトライ{0}回目", cnt));
                    if (breakFlg)
                    {
                        return;
                    }
                }
            }

            updateDataDelegate ud = new updateDataDelegate(setFollowItem);
            // The status code is 0 when the account follows the user without being followed back,
            // 1 for neither, 2 for mutual, and 3 when only the user follows. For example, fb true
            // and flw true give 0 + 2 = 2.
            int sts = fb?0:1 ;
            if (flw)
            {
                sts += 2;
            }
            try
            {
                // Invoke moves the menu update onto the form's thread. If it fails, only a status
                // message is shown.
                this.Invoke(ud, new object[] { sts });
            }
            catch
            {
                statusMessage("フォロー情報更新に失敗しました");
            }
        }

        /// <summary>
        /// フォロー状態に応じ、フォローのメニュー項目を設定
        /// </summary>
        /// <param name="type">フォロー状態</param>
        private void setFollowItem(int type)
        {
            // Repeats the Tag check on the UI thread before changing the menu.
            if (tmpStrip == null || !tmpStrip.Tag.Equals(0))
            {
                return;
            }

            //追加済みセット
            tmpStrip.Tag = 1;
            // Types 0 and 2 mean the account already follows the user, so the item offers to
            // unfollow. The "*" added for types 2 and 3 marks that the user follows the account.
            if (type == 0 || type == 2)
            {
                isFollowing = true;
                followItem.Text = "フォロー解除する";
                if(type == 2)
                {
                    followItem.Text += "*";
                }
                // The same handler is attached in both branches, and isFollowing tells it which
                // endpoint to call.
                followItem.Click += new EventHandler(followItem_Click);
            }
            else
            {
                isFollowing = false;
                followItem.Text = "フォローする";
                followItem.Click += new EventHandler(followItem_Click);
                if (type == 3)
                {
                    followItem.Text += "*";
                }
            }
        }

        /// <summary>
        /// フォロー・解除メニュー押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void followItem_Click(object sender, EventArgs e)
        {
            // The confirmation text and the endpoint both follow isFollowing as set by
            // setFollowItem: destroy when following, create otherwise.
            if (MessageBox.Show(this, "フォロー" + (isFollowing ? "解除": string.Empty) + "してもよろしいですか？", "確認",
                       MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1) != DialogResult.OK)
            {
                return;
            }
            string url = "https://api.twitter.com/1.1/friendships/create.json";
            if (isFollowing)
            {
                url = "https://api.twitter.com/1.1/friendships/destroy.json";
            }
            else
            {
                url = "https://api.twitter.com/1.1/friendships/create.json";
            }

            string param = "screen_name=" + tmpName ;
            bool ret = false;
            int cnt = 0;
            while (!ret)
            {
                try
                {
                    // The response body is not read; success depends only on whether the call
                    // throws.
                    otw.oAuthWebRequest(oAuthTwitter.Method.POST, url, param);
                    ret = true;
                }
                catch
                {
                    cnt++;
                    if (cnt > retryCnt)
                    {
                        toolStripStatusLabel2.Text = "フォロー処理に失敗しました";
                        break;
                    }
                    toolStripStatusLabel1.Text = string.Format("APIエラー、リトライ{0}回目", cnt);
                    // DoEvents repaints the status labels between attempts, because this loop runs
                    // on the UI thread.
                    Application.DoEvents();
                    if (breakFlg)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 選択したユーザーのTwitterページを開く
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void utl2_Click(object sender, EventArgs e)
        {
            string url = string.Format("http://twitter.com/{0}", tmpName.Replace("@", string.Empty));

            // A blank browser setting opens the URL with the system's default handler. Otherwise
            // the configured program is started with the URL as its argument.
            if (settingData.openBrowser.Trim().Length == 0)
            {
                Process.Start(url);
            }
            else
            {
                Process.Start(settingData.openBrowser.Trim(), url);
            }
        }

        /// <summary>
        /// 選択した行を太字に
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mi5_Click(object sender, EventArgs e)
        {
            // Toggles the row's emphasis: a row with no style gets the RowColor style, and a
            // styled row is reset to the grid default.
            if (tmpLine.Rows[tmpLineNo].Style == null)
            {
                tmpLine.Rows[tmpLineNo].Style = tmpLine.Styles["RowColor"];
            }
            else
            {
                tmpLine.Rows[tmpLineNo].Style = null;
            }

        }

        /// <summary>
        /// 終了押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EndToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// ウインドウ復帰
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reverses the tray hiding done in Form1_ClientSizeChanged. Setting menuFlg to false
            // makes FormClosing record the window geometry again.
            this.Show();
            WindowState = FormWindowState.Normal;
            ShowInTaskbar = true;
            notifyIcon1.Visible = false;
            Activate();
            menuFlg = false;
        }

        /// <summary>
        /// リサイズ時にフォームイベント発動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form1_ClientSizeChanged(object sender, EventArgs e)
        {
            // Minimizing while the tray option is checked hides the form and shows the tray icon.
            // menuFlg stays true until the window is restored.
            if (WindowState == FormWindowState.Minimized && inTasnkTray.Checked)
            { 
                this.Hide();
                notifyIcon1.Icon = defIcon;
                notifyIcon1.Visible = true;
                menuFlg = true;
            }
        }

        /// <summary>
        /// 文字列を暗号化する
        /// </summary>
        /// <param name="str">暗号化する文字列</param>
        /// <param name="key">暗号化に使用するキー</param>
        /// <returns>暗号化され、Base64エンコードされた文字列</returns>
        public string EncryptString(string str, string key)
        {
            //文字列をByte型配列に変換する
            byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(str);
            //キーをByte型配列に変換
            byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(key);
            //DESCryptoServiceProviderオブジェクトの作成
            System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
            //共有キーと初期化ベクタを設定
            des.Key = ResizeBytesArray(keyBytes, des.Key.Length);
            // The key and the IV are both cut from the same key bytes by ResizeBytesArray, each to
            // DES's 8 bytes. DecryptString derives them the same way, so only the same key string
            // reverses the result.
            des.IV = ResizeBytesArray(keyBytes, des.IV.Length);

            //暗号化したデータを書き出すためのMemoryStream
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            //DES暗号化オブジェクトの作成
            System.Security.Cryptography.ICryptoTransform encryptor = des.CreateEncryptor();
            //書き込むのに使用するCryptoStreamと、暗号化オブジェクトの関連付け
            System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, encryptor, System.Security.Cryptography.CryptoStreamMode.Write);

            //書き込む
            //ストリームに書き込むことで暗号化され、msに書き込まれる
            cs.Write(strBytes, 0, strBytes.Length);
            //最後の部分を書き出させるため、一度フラッシュする
            cs.FlushFinalBlock();
            //byte型配列に変換する
            byte[] encryptedData = ms.ToArray();

            //閉じる
            //CryptoStream
            cs.Close();
            //MemoryStream
            ms.Close();

            //Base64で文字列に変更して結果を返す
            return System.Convert.ToBase64String(encryptedData);
        }
        /// <summary>
        /// 文字列を複合化する
        /// </summary>
        /// <param name="str">暗号化され、Base64エンコードされた文字列</param>
        /// <param name="key">暗号化に使用したキー</param>
        /// <returns>復号化された文字列</returns>
        public string DecryptString(string str, string key)
        {
            //string="" に対するアクセス 
            if (str.Length == 0)
            {
                // Empty input returns an empty string without touching DES. Any other input must
                // be Base64 produced by EncryptString with the same key; otherwise
                // FromBase64String or the decryptor throws, and nothing here catches it.
                return string.Empty;
            }

            //DESCryptoServiceProviderオブジェクトの作成
            System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
            //キーをByte型配列に変換
            byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(key);
            //共有キーと初期化ベクタを設定
            des.Key = ResizeBytesArray(keyBytes, des.Key.Length);
            // This must match the derivation in EncryptString exactly, or the decrypted bytes will
            // differ.
            des.IV = ResizeBytesArray(keyBytes, des.IV.Length);

            //Base64で文字列をByte型配列に戻す
            byte[] strBytes = System.Convert.FromBase64String(str);
            //暗号化されたデータを読み込むためのMemoryStream
            System.IO.MemoryStream ms = new System.IO.MemoryStream(strBytes);
            //DES複号化オブジェクトの作成
            System.Security.Cryptography.ICryptoTransform decryptor = des.CreateDecryptor();
            //データ読み込むのに使用するCryptoStreamと、複合化オブジェクトの関連付け
            System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, decryptor, System.Security.Cryptography.CryptoStreamMode.Read);

            //複号化されたデータを取得するためのStreamReader
            System.IO.StreamReader sr = new System.IO.StreamReader(cs, System.Text.Encoding.UTF8);
            //複号化されたデータを取得する
            string decrypted = sr.ReadToEnd();

            //閉じる
            //StreamReader
            sr.Close();
            //CryptoStream
            cs.Close();
            //MemoryStream
            ms.Close();

            //複号化された文字列を返す
            return decrypted;
        }

        /// <summary>
        /// 文字列をbyte数に合わせる
        /// </summary>
        /// <param name="bytes">対象Byte配列</param>
        /// <param name="newSize">あわせるひす</param>
        /// <returns>新しいByte配列</returns>
        private byte[] ResizeBytesArray(byte[] bytes, int newSize)
        {
            // Fits a key of any length to newSize. A shorter key is copied to the front and the
            // remaining slots stay zero. A longer key wraps and is XORed in: with newSize 8, a
            // 10-byte key fills positions 0 to 7, then bytes 8 and 9 are XORed into positions 0
            // and 1.
            byte[] newBytes = new byte[newSize];

            if (bytes.Length <= newSize)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    newBytes[i] = bytes[i];
                }
            }
            else
            {
                int pos = 0;
                for (int i = 0; i < bytes.Length; i++)
                {
                    // pos wraps to 0 after the last slot, so every input byte contributes.
                    newBytes[pos++] ^= bytes[i];
                    if (pos >= newBytes.Length)
                        pos = 0;
                }
            }

            return newBytes;
        }

        /// <summary>
        /// データグリッド内で左ボタンダブルクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            //右クリックと同様の動作
            if (e.Button == MouseButtons.Left)
            {
                // A left double-click is replayed as a right-button click at the same point, so it
                // gets the same handling as a right-click on a row.
                MouseEventArgs e2 = new MouseEventArgs(MouseButtons.Right, 1, e.X, e.Y, e.Delta);
                dataGridView1_MouseUp(sender, e2);
            }
        }

        /// <summary>
        /// データグリッド内でのキー押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.C)
            {
                C1FlexGrid c1fg = (C1FlexGrid)sender;
                // Only a single selected row is copied. r1 > 0 excludes row 0, which is the fixed
                // row in C1FlexGrid's default layout.
                if (c1fg.Selection.r1 == c1fg.Selection.r2 && c1fg.Selection.r1 > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("@");
                    sb.Append(c1fg.Rows[c1fg.Selection.r1]["ScreenName"]);
                    sb.Append(":");
                    sb.Append(c1fg.Rows[c1fg.Selection.r1]["Status"]);
                    sb.Append("\r\n");
                    sb.Append("http://twitter.com/");
                    sb.Append(c1fg.Rows[c1fg.Selection.r1]["ScreenName"]);
                    sb.Append("/status/");
                    sb.Append(c1fg.Rows[c1fg.Selection.r1]["ID"]);

                    Clipboard.SetText(sb.ToString());
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// タスクトレイアイコンダブルクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            ViewToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// SMTPサーバー変更時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void smtpServerText_TextChanged(object sender, EventArgs e)
        {
            // Any change to the server text clears mailOk, so the mail settings count as
            // unconfirmed until mailOk is set again.
            mailOk = false;
        }

        /// <summary>
        /// hidden 制限管理情報処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button6_Click(object sender, EventArgs e)
        {
            // The rate-limit reply is only written to the console. On success the user sees an
            // unsupported-feature message, and on any exception a failure message.
            string url = "https://api.twitter.com/1.1/application/rate_limit_status.json";

            try
            {
                //値セット
                otw.ConsumerKey = consKey;
                otw.ConsumerSecret = consSecret;
                otw.Token = curToken;
                otw.TokenSecret = curTokenSec;
                string response = otw.oAuthWebRequest(oAuthTwitter.Method.GET, url, string.Empty);

                JObject jObj = JObject.Parse(response);

                Console.WriteLine(jObj.ToString());

                MessageBox.Show("現在サポートされていません");
            }
            catch
            {
                MessageBox.Show("取得に失敗しました。");
            }
        }

        /// <summary>
        /// 複数行入力支援処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            // settingData.PostEnter decides the roles of Alt+Enter and Enter. When it is false,
            // Alt+Enter posts and plain Enter is left to the text box. When it is true, Enter
            // posts and Alt+Enter inserts a line break here.
            if (e.Alt && e.KeyCode == Keys.Return)
            {
                if (!settingData.PostEnter)
                {
                    e.Handled = true;

                    // Blank or whitespace-only text is not posted, but the key is still consumed.
                    if (textBox1.Text.Trim().Length != 0)
                    {
                        button1_Click(sender, e);
                        e.SuppressKeyPress = false;
                    }
                }
                else
                {
                    // Replaces the selection with a line break. For example, "abcd" with the caret
                    // at 2 and no selection becomes "ab\r\ncd", with the caret at 4, after the two
                    // inserted characters.
                    int start = textBox1.SelectionStart;
                    int len = textBox1.SelectionLength;
                    textBox1.Text = textBox1.Text.Substring(0, start)
                                    + "\r\n" + textBox1.Text.Substring((start + len));
                    textBox1.SelectionStart = start + 2;
                }
            }
            else if (e.KeyCode == Keys.Return && !e.Alt)
            {
                if (settingData.PostEnter)
                {
                    e.Handled = true;

                    if (textBox1.Text.Trim().Length != 0)
                    {
                        button1_Click(sender, e);
                        e.SuppressKeyPress = false;
                    }
                }
            }
            else if (e.Alt && e.KeyCode == Keys.Down)
            {
                // Alt+Down focuses the input box and posts through button1_Click, whatever
                // PostEnter says.
                textBox1.Focus();
                button1_Click(sender, e);
                e.Handled = true;
                e.SuppressKeyPress = false;
            }
            else if (e.Control)
            {
                switch (e.KeyCode)
                {
                    // Ctrl+1 to Ctrl+6 select tabs 0 to 5. Help and D0 are listed but do nothing.
                    case Keys.Help:
                        break;
                    case Keys.D0:
                        break;
                    case Keys.D1://一つ目のタブ
                        tabControl4.SelectedIndex = 0;
                        e.Handled = true;
                        e.SuppressKeyPress = false;
                        break;
                    case Keys.D2://二つ目のタブ
                        tabControl4.SelectedIndex = 1;
                        e.Handled = true;
                        e.SuppressKeyPress = false;
                        break;
                    case Keys.D3:
                        tabControl4.SelectedIndex = 2;
                        e.Handled = true;
                        e.SuppressKeyPress = false;
                        break;
                    case Keys.D4:
                        tabControl4.SelectedIndex = 3;
                        e.Handled = true;
                        e.SuppressKeyPress = false;
                        break;
                    case Keys.D5:
                        tabControl4.SelectedIndex = 4;
                        e.Handled = true;
                        e.SuppressKeyPress = false;
                        break;
                    case Keys.D6:
                        tabControl4.SelectedIndex = 5;
                        e.Handled = true;
                        e.SuppressKeyPress = false;
                        break;
                    case Keys.R:
                        button1_Click(textBox1, e);
                        e.Handled = true;
                        e.SuppressKeyPress = false;
                        break;
                    case Keys.S:
                        // Ctrl+S goes through the right-click posting path, including its
                        // 140-character warning.
                        button1_MouseDown(sender, new MouseEventArgs(MouseButtons.Right, 0, 0, 0, 0));
                        e.Handled = true;
                        e.SuppressKeyPress = false;
                        break;
                    case Keys.Q://ユーザー情報再取得
                        // Ctrl+Q stops the user stream and waits until otw reports it
                        // disconnected, checking every 200 ms while pumping messages. It then
                        // reloads timelines 0 and 1 and reconnects the stream.
                        otw.stopOAuthWebStream();
                        while (otw.Connecting)
                        {
                            Application.DoEvents();
                            Thread.Sleep(200);
                        }

                        getTline(0);
                        getTline(1);

                        otw.startOAuthWebStream("https://userstream.twitter.com/1.1/user.json", "");
                        break;
                    case Keys.T:
                        // Ctrl+T shortens the URLs found in the input box.
                        changeShortUrl();
                        break;
                    case Keys.D://タイムラインを更新
                        getTline(0);
                        break;
                    case Keys.H://ハッシュタグ追加
                        // Ctrl+H appends the configured fixed hashtag to the end of the text.
                        textBox1.Text = textBox1.Text + settingData.constHushTag;
                        e.Handled = true;
                        e.SuppressKeyPress = false;
                        break;
                    case Keys.Delete://Delテーブル表示
                        // Ctrl+Delete opens a tab that shows deletedStatus, with its search
                        // controls disabled and its grid visible at once.
                        SearchTab stab = new SearchTab();
                        SetSearchTabStatus(stab);
                        stab.Text = "Deleted";

                        stab.comboBox2.SelectedIndex = -1;
                        stab.comboBox2.Enabled = false;
                        stab.textBox3.Enabled = false;
                        stab.listDrop.Enabled = false;
                        stab.autoReload.Enabled = false;
                        stab.dataGridView3.Visible = true;

                        //タブを開く
                        tabControl4.TabPages.Add(stab);
                        tabControl4.SelectedTab = stab;

                        //削除用gridに設定を変更
                        stab.dataGridView3.DataSource = deletedStatus;
                        bandWidth(stab.dataGridView3);

                        break;
                    case Keys.A://テキスト内全選択
                        // Ctrl+A selects all text only when the input box has focus; elsewhere the
                        // key is left alone.
                        if (textBox1.Focused)
                        {
                            textBox1.SelectAll();
                        }
                        break;
                }
            }
        }

        /// <summary>
    /// 140文字を超える投稿をURLを短縮して投稿する
    /// </summary>
    private void changeShortUrl() 
    {
        // Collects the URLs in the input text by their start positions and swaps each one for the
        // reply of the shortening service.
        string whole = textBox1.Text;
        // URLの場所を全て記録しておく辞書 
        Dictionary<int, string> urlList = new Dictionary<int, string>();
        // ユーザーのつぶやきからURLを探す
        setDicList(whole, "http://", urlList);
        // setDicList runs for both prefixes. The loop below treats each dictionary key as a
        // character position where a URL begins.
        setDicList(whole, "https://", urlList);

        bool inUrl = false;
        StringBuilder urlStr = new StringBuilder();
        int urlStart = 0;

        for (int i = 0; i < whole.Length; i++)
        {
            if (!inUrl)
            {
                if (urlList.ContainsKey(i))
                {
                    urlStr = new StringBuilder(whole[i].ToString());
                    inUrl = true;
                    urlStart = i;
                }
            }
            else
            {
                if (!Regex.IsMatch(whole[i].ToString(), @"[-_.!~*'()a-zA-Z0-9;:/?@&=+$,%#]", RegexOptions.IgnoreCase))
                {
                    if (inUrl)
                    {
                        // If the same text is already stored as a value, this start is dropped,
                        // because Replace below swaps every occurrence anyway. Text that is only
                        // "@" is dropped too. Otherwise the entry's value becomes the full
                        // collected URL.
                        if (urlList.ContainsValue(urlStr.ToString()))
                        {
                            urlList.Remove(urlStart);
                        }
                        else if (!urlStr.ToString().Trim().Equals("@"))
                        {
                            urlList[urlStart] = urlStr.ToString();
                        }
                        else
                        {
                            urlList.Remove(urlStart);
                        }
                        inUrl = false;
                    }
                }
                else
                {
                    urlStr.Append(whole[i]);
                }
            }
        }
        // A URL that runs to the end of the text never meets a closing character, so it is
        // finished here under the same rules.
        if (inUrl)
        {
            if (urlList.ContainsValue(urlStr.ToString()))
            {
                urlList.Remove(urlStart);
            }
            else if (!urlStr.ToString().Equals("@"))
            {
                urlList[urlStart] = urlStr.ToString();
            }
            else
            {
                urlList.Remove(urlStart);
            }
            inUrl = false;
        }
        //URLを短縮させる
        foreach (int tmpLink in urlList.Keys)
        {
            // The shortened reply is used as it is unless it is exactly "ERROR". Replace swaps
            // every occurrence of the long URL in the current text. Exceptions from the request
            // are not caught here.
            if (urlList[tmpLink] != null )
            {
                string shortUrl = getShortUrl(urlList[tmpLink]);
                if (!shortUrl.Equals("ERROR"))
                {
                    textBox1.Text = textBox1.Text.Replace(urlList[tmpLink],shortUrl);
                }
            }
        }

    }
        /// <summary>
        /// ショートURLを取得する
        /// </summary>
        /// <returns></returns>
        private string getShortUrl(string longUrl)
        {
            // The long URL goes through twEnc before it is placed in the form body, and the
            // service reply is returned unchanged.
            string postData = "url=" + twEnc(longUrl);
            return GetWebDataWithPost("http://shorturl.example/x/getsurl.php", Encoding.UTF8, postData);
        }

        /// <summary>
        /// POSTレスポンス取得
        /// </summary>
        /// <param name="url">宛先URL</param>
        /// <param name="enc">応答の文字コード</param>
        /// <param name="param">送信パラメータ</param>
        /// <returns></returns>
        protected string GetWebDataWithPost(string url, Encoding enc, string param)
        {
            //接続先のURLを作成
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(ServiceUrl.Replace(url));

            //メソッドにPOSTを指定
            req.Method = "POST";

            //送信するデータを作成
            byte[] bs = enc.GetBytes(param);

            //ContentTypeとContentLengthを設定
            req.ContentType = "application/x-www-form-urlencoded";
            // ContentLength counts encoded bytes, not characters, so multibyte text is sized
            // correctly.
            req.ContentLength = bs.Length;

            //データを書き込むためのストリームを取得
            Stream reqStream = req.GetRequestStream();

            //送信するデータを書き込む
            reqStream.Write(bs, 0, bs.Length);
            // Closing the request stream completes the body before GetResponse waits for the
            // reply.
            reqStream.Close();

            //サーバーからの応答を受信するためのWebResponseを取得
            WebResponse res = req.GetResponse();

            //応答データを受信するためのストリームを取得
            Stream resStream = res.GetResponseStream();

            //受信して表示
            StreamReader sr = new StreamReader(resStream, enc);
            // The same encoding is used to write the request body and to read the reply.
            // Connection failures and error statuses are not caught here.
            string ret = sr.ReadToEnd();
            sr.Close();

            //閉じる
            resStream.Close();

            return ret;
        }
        /// <summary>
        /// リダイレクト先を取得
        /// </summary>
        /// <param name="targetUrl"></param>
        /// <returns></returns>
        protected string getRealUrl(string targetUrl)
        {
            // URLs longer than 30 characters are taken as final and returned without any request.
            if (targetUrl.Length > 30)
            {
                return targetUrl;
            }

            string nowUrl = targetUrl;
            string locationUrl = string.Empty;

            // At most three requests are made.
            int redirectCount = 3;

            //戻り値が無くなるまで探しまくる
            while (redirectCount>0)
            {
                //接続先のURLを作成
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(ServiceUrl.Replace(nowUrl));
                //メソッドにGETを指定
                req.Method = "GET";
                // Redirects are disabled so the Location header can be read at each hop, and each
                // GET times out after 5 seconds. GetResponse throws on failure statuses and
                // timeouts, and nothing here catches it.
                req.AllowAutoRedirect = false;
                req.Timeout = 5000;
                //サーバーからの応答を受信するためのWebResponseを取得
                WebResponse res = req.GetResponse();

                if (res.Headers["Location"] != null)
                {
                    locationUrl = res.Headers["Location"];
                }
                else
                {
                    locationUrl = nowUrl;
                }
                // Only the header is needed; closing frees the connection for the next step.
                res.Close();

                // Stops when there is no Location or when the new target is longer than 30
                // characters. For example, a 20-character link whose Location is a 60-character
                // page returns that page after one request. After three hops, the last Location is
                // returned even if it is still short.
                if (nowUrl == locationUrl || locationUrl.Length > 30)//戻り値が変わらなかった＝最終地点
                {
                    nowUrl = locationUrl;
                    break;
                }
                else
                {
                    nowUrl = locationUrl;
                }

                redirectCount--;
                if (redirectCount == 0)
                {
                    // Reached only when three short hops did not settle on a final URL.
                    Console.WriteLine(nowUrl);
                }
            }
            return nowUrl;
        }

        /// <summary>
        /// 右クリックで文章送信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_MouseDown(object sender, MouseEventArgs e)
        {
            // Right-clicking the post button sends the text. Empty or whitespace-only text does
            // nothing.
            if (e.Button == MouseButtons.Right && textBox1.Text.Trim().Length != 0)
            {
                //長過ぎた場合は警告
                if (textBox1.Text.Length > 140)
                {
                    // Text over 140 characters only triggers a confirmation, and it is still sent
                    // if the user agrees.
                    if (MessageBox.Show(this, "メッセージが140文字を超過しています。送信しますか？", "確認",
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning,
                            MessageBoxDefaultButton.Button1) != DialogResult.OK)
                    {
                        return;
                    }
                }
                toolStripStatusLabel1.Text = "送信中・・・";
                // DoEvents lets the status text paint before the blocking post.
                Application.DoEvents();

                // Nothing is sent once the form has started closing.
                if (breakFlg)
                {
                    return;
                }

                //キー使用して文章送信
                if (PostTwitter(textBox1.Text.Trim(), curToken, curTokenSec))
                {
                    // The input is cleared only when PostTwitter reports success, so a failed post
                    // keeps the text for another try.
                    textBox1.Text = string.Empty;
                }

                toolStripStatusLabel1.Text = string.Empty;
            }
        }

        /// <summary>
        /// フォームクローズ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // With useMutex on, the zero-timeout WaitOne decides whether this instance saves; if
            // the mutex cannot be taken at once, closing skips everything below. Without useMutex,
            // settings are always saved. Setting breakFlg then makes the retry loops in the
            // request methods stop.
            if (!(settingData.useMutex) || mutex.WaitOne(0, false))
            {
                if (settingData.useMutex)
                {
                    mutex.ReleaseMutex();
                }

                //休止要求
                breakFlg = true;

                //ストリーム接続終了要求（タイミングシビア）
                tabControl1_SelectedIndexChanged(sender, e);
                // otw_OnDataOff ignores the end of a stream whose token is no longer current, so
                // the user stream, ended as the process ends, is not waited on and reconnected.
                connectToken = Guid.Empty;

                //非アクティブならリリースする
                if (menuFlg)
                {
                    // While hidden in the tray, the window's size and position are not recorded,
                    // so the geometry last stored in settingData is what gets saved.
                    contextMenuStrip1.Dispose();
                }
                else //Form情報収集
                {
                    settingData.fWidth = Width;
                    settingData.fHeight = Height;
                    settingData.fTop = Top;
                    settingData.fLeft = Left;
                    settingData.mainHeight = splitContainer1.SplitterDistance;
                }

                //Form情報格納
                saveSetting();
            }
        }
        
        /// <summary>
        /// データグリッド右クリックメニューオープン時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            
        }

        /// <summary>
        /// 検索タブグリッド設定、イベント設定
        /// </summary>
        /// <param name="stab">処理対象の検索タブ</param>
        private void SetSearchTabStatus(SearchTab stab)
        {
            // Every search tab gets this event wiring, whichever path creates it. The handlers
            // route grid actions, reloads and list refreshes back to the form.
            stab.OnDgDoubleClick += new SearchTab.dgMouseDeleg(st_OnDgDoubleClick);
            stab.OnDgKeyDown += new SearchTab.dgKeyDownDeleg(st_OnDgKeyDown);
            stab.OnDgMouseUp += new SearchTab.dgMouseDeleg(st_OnDgMouseUp);
            stab.OnUInfoGetButtonDown += new SearchTab.dgButtonDown(st_OnUInfoGetButtonDown);
            stab.AutoReloadEvent += new SearchTab.dgReloadAction(st_AutoReloadEvent);
            stab.listUpdate += new SearchTab.simpleDelegate(st_listUpdate);

            //Font関係
            if (settingData.FontChange)
            {
                stab.dataGridView3.Font = chgFont1;
            }

            // The grid is bound to clearDt and hidden. Callers that need the grid shown make it
            // visible after this call.
            stab.dataGridView3.DataSource = clearDt;

            stab.textBox3.AutoCompleteCustomSource = settingData.searchHistory;
            // This is set before the tab is added, so it equals the index the tab takes when
            // appended; with three pages it is 3.
            stab.tabIndex = tabControl4.TabPages.Count;

            stab.dataGridView3.Visible = false;
        }

        /// <summary>
        /// リスト更新判定
        /// </summary>
        /// <returns>更新状態</returns>
        private bool st_listUpdate()
        {
            // getListList is called every time, and the return value reports listLoaded after that
            // call.
            getListList();
            return listLoaded;
        }

        /// <summary>
        /// 自動リロードイベント
        /// </summary>
        /// <param name="stab"></param>
        private void st_AutoReloadEvent(SearchTab stab)
        {
            //タイムラインの場合
            if (stab.lastSearchType == 1 || stab.lastSearchType == 11)
            {
                //まず最大値を探す
                object newMaxVal = stab.tabTimeLine.Compute("Max(Id)", string.Empty);

                // Only timeline types 1 and 11 reload by since_id; other types keep their existing
                // moreReadParam. An empty table gives DBNull, and no number is derived from it.
                if (newMaxVal != DBNull.Value)
                {
                    // since_idはその値より新しいものを返すので、最大値そのものを渡す
                    newMaxVal = decimal.Parse(newMaxVal.ToString());
                }

                if (newMaxVal != null)
                {
                    stab.moreReadParam = "since_id=" + newMaxVal.ToString();
                }
            }
            //更新するのはこのタブ(updateTimeLineはcurstを読む)
            curst = stab;
            // updateTimeLine runs on a pool thread. The delegate and its IAsyncResult are kept in
            // form fields, so each reload replaces the previous ones.
            updateDelegate = new updateDataDelegateOrigin(updateTimeLine);
            iAsyncResult = updateDelegate.BeginInvoke(11, 0, null, null);
        }
        /// <summary>
        /// 新タブ追加ボタン押下後処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddTabToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SearchTab stab = new SearchTab();
            SetSearchTabStatus(stab);

            //非使用設定 
            stab.textBox3.Text = string.Empty;
            // New tabs start with the TagName search type chosen and an empty query.
            stab.comboBox2.SelectedIndex = (int)STtype.TagName;

            //タブを開く
            tabControl4.TabPages.Add(stab);
            tabControl4.SelectedTab = stab;

            stab.dataGridView3.Visible = false;
        }
    }
}
