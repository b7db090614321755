/*
 * Sends status notifications by mail, logs statuses to daily files, loads user icons through a
 * memory, disk and table cache, lays out the timeline grids, and posts statuses and per-status
 * actions to Twitter through otw. settingData holds the values these methods read, and the
 * tab-change handler copies the settings controls into it on each tab change. On an account
 * switch, that handler also rebuilds the timelines and restarts the stream. Posts run on a
 * background delegate while the UI thread pumps messages, and replyName and replyId carry the
 * reply target from the reply and quote buttons to PostTwitterLogic. Most failures are swallowed:
 * mail failures can switch mail off, and posts retry up to retryCnt times.
 */
using C1.Win.C1FlexGrid;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using oAuthLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using NorsaTecIPlugin;
using System.Web;
#pragma warning disable 0168

namespace NorsaTec
{
    public partial class MainForm : Form
    {
        #region メール送信メソッド群

        /// <summary>
        /// 時刻制限を満たしているか返す
        /// </summary>
        /// <returns>制限時間内ならtrue</returns>
        private bool checkMailTime()
        {
            // Ranges are read from mailSendTime as "HH:mm-HH:mm" pairs joined by '/', and now is
            // compared by hour and minute only, so seconds and the date play no part.
            DateTime now = DateTime.Now;
            // An empty or blank setting means no restriction, so mail may go out at any time.
            if (settingData.mailSendTime.Trim().Length == 0)
            {
                return true;
            }
            try
            {
                // Example: with "09:00-12:00/13:00-18:00" at 12:30, the first range has started
                // but 12:00 is before 12:30, and the second has not started, so the loop falls
                // through and false is returned. At 12:00 the first range returns true, since both
                // ends are inclusive to the minute.
                string[] ranges = settingData.mailSendTime.Split('/');

                foreach (string range in ranges)
                {
                    string[] ends = range.Split('-');
                    // A piece without exactly one '-', or a side without exactly one ':', is
                    // skipped silently rather than treated as an error.
                    if (ends.Length == 2)
                    {
                        string[] fromParts = ends[0].Split(':');
                        string[] toParts = ends[1].Split(':');

                        if (fromParts.Length == 2 && toParts.Length == 2)
                        {
                            // int.Parse throws on text that is not a number; the catch below turns
                            // that into true, so a mistyped setting lets mail through instead of
                            // blocking it.
                            int fHour = int.Parse(fromParts[0]);
                            int fMin = int.Parse(fromParts[1]);

                            int tHour = int.Parse(toParts[0]);
                            int tMin = int.Parse(toParts[1]);

                            // The start test passes when the start hour is earlier than now, or is
                            // the same hour with a start minute at or before now.
                            bool afterStart = false;

                            if (fHour < now.Hour)
                            {
                                afterStart = true;
                            }
                            else if (fHour == now.Hour)
                            {
                                if (fMin <= now.Minute)
                                {
                                    afterStart = true;
                                }
                            }

                            // The end is checked only after the start test has passed.
                            if (afterStart)
                            {
                                if (tHour > now.Hour)
                                {
                                    return true;
                                }
                                else if (tHour == now.Hour)
                                {
                                    if (tMin >= now.Minute)
                                    {
                                        return true;
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch
            {
                return true;
            }
            // No range contained the current time.
            return false;
        }

        /// <summary>
        /// ログを書き込む
        /// </summary>
        /// <param name="dr"></param>
        private void WriteLog(DataRow dr)
        {
            // Ids are parsed as decimal, so they compare numerically and large status ids keep
            // full precision.
            decimal statusId = decimal.Parse(dr["Id"].ToString());
            // lastLogId only grows, so a row whose Id is not greater than the last logged one is
            // skipped; this drops duplicates and older rows that arrive later.
            if (statusId > settingData.lastLogId)
            {
                settingData.lastLogId = statusId;
                // One file per account and day, named from curName and today's local date, so
                // logging moves to a new file when the date changes.
                string logFn = curName + "_" + DateTime.Now.ToString("yyyyMMdd");

                string logFilePath = Path.Combine(settingData.logDirectory, logFn + ".log");

                // The file is opened for append in the Shift-JIS encoding; a failing open throws
                // out of this method, because it sits outside the try.
                using (StreamWriter logw = new StreamWriter(logFilePath, true, Encoding.GetEncoding("sjis")))
                {
                    try
                    {
                        // logFormat is a composite format string that can use placeholders 0 to 4
                        // for Name, Status, Time, Id and IMGUrl; a format error is swallowed and
                        // nothing is written for that row.
                        logw.WriteLine(String.Format(settingData.logFormat, dr["Name"], dr["Status"], dr["Time"], dr["Id"], dr["IMGUrl"]));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        //ログファイルを閉じる
                        try
                        {
                            logw.Close();
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When updateShowMainWindow is set, a new update brings a hidden window back from the tray
        /// and activates it; otherwise a hidden window only gets its tray icon swapped to updIcon.
        /// </summary>
        private void updateShow()
        {
            if (settingData.updateShowMainWindow)
            {
                if (!this.Visible)
                {
                    // Restoring reverses the tray state: the window is shown at normal size and in
                    // the taskbar, the tray icon is hidden and menuFlg is cleared.
                    Show();
                    WindowState = FormWindowState.Normal;
                    this.ShowInTaskbar = true;
                    this.notifyIcon1.Visible = false;
                    this.menuFlg = false;
                }
                Activate();
            }
            else
            {
                if (!this.Visible)
                {
                    this.notifyIcon1.Icon = updIcon;
                }
            }
        }

        //1行削除
        private void deleteRow(DataTable dt)
        {
            // Removes whichever row sits at position 0; on an empty table RemoveAt throws.
            dt.Rows.RemoveAt(0);
        }

        //idから行を削除
        private void deleteRowById(DataTable dt, string delId)
        {
            // delId is placed inside the filter quotes as given; the filter may match several
            // rows, and each of them is removed.
            DataRow[] dra = dt.Select("Id='" + delId + "'");
            if (dra.Length > 0)
            {
                foreach (DataRow dr1 in dra)
                {
                    if (dt == timelineDt)
                    {
                        // Only rows of timelineDt are copied into deletedStatus. The copy is made
                        // before Delete, because a deleted row's values can no longer be read.
                        deletedStatus.Rows.Add(dr1.ItemArray);
                    }
                    dr1.Delete();
                }
                // AcceptChanges turns the pending deletions into real removals from dt.Rows; when
                // nothing matched, the table is left untouched.
                dt.AcceptChanges();
            }
        }

        /// <summary>
        /// メール送信サブ
        /// </summary>
        /// <param name="mesageBody">メール本文</param>
        /// <returns>送信の可否</returns>
        private bool MailSendSub(string mesageBody)
        {
            try
            {
                // With POP before SMTP, a POP login is made first, and then the mail is sent over
                // SMTP. Each POP command waits for one reply line before the next is sent, and the
                // replies are gathered in recvData.
                if (settingData.usePopBeforeSmtp)
                {
                    //ターゲットサーバのPOPサーバへ認証
                    //TCPでPOPサーバのポートへ接続
                    TcpClient client = new TcpClient();
                    //タイムアウト10秒
                    client.SendTimeout = 10000;
                    // Both timeouts are 10 seconds, so a silent POP server makes a read throw,
                    // which ends in the catch and a false result.
                    client.ReceiveTimeout = 10000;

                    //接続
                    client.Connect(settingData.popServer, settingData.popServerPort);

                    //NetworkStreamの取得
                    NetworkStream stream = client.GetStream();

                    //StreamWriterとStreamReaderの作成
                    StreamWriter sw = new StreamWriter(stream);
                    StreamReader sr = new StreamReader(stream);

                    //statement
                    string recvData = string.Empty;

                    //改行を"\r\n"にする
                    sw.NewLine = "\r\n";

                    //サーバーからの初期メッセージを受信する
                    recvData += sr.ReadLine();

                    //すぐに送信する
                    sw.AutoFlush = true;

                    //POP認証を行う(USER)
                    sw.WriteLine("USER {0}", settingData.smtpUser);
                    // Each ReadLine pairs with the command just sent, which keeps the exchange in
                    // step: greeting, USER, PASS, QUIT.
                    recvData += sr.ReadLine();

                    //POP認証を行う(PASS)
                    sw.WriteLine("PASS {0}", settingData.smtpPass);
                    recvData += sr.ReadLine();

                    //切断する
                    sw.WriteLine("QUIT");
                    recvData += sr.ReadLine();

                    //閉じる
                    stream.Close();
                    client.Close();

                    //500ms待つ
                    System.Threading.Thread.Sleep(500);
                }

                //メールメッセージの作成
                MailMessage msg = new MailMessage(settingData.fromAddr, settingData.mailSendTo, settingData.mailMessageTitle, mesageBody);

                //SmtpClientを作成する
                SmtpClient sc = new SmtpClient();

                //SMTPサーバーの名前を取得または設定
                sc.Host = settingData.smtpServer;

                //SMTPポートの設定
                sc.Port = settingData.smtpServerPort;

                //SMTPサーバー認証時のユーザー名とパスワード
                if (settingData.useSmtpAuth)
                {
                    // Credentials are attached only when SMTP auth is enabled; without it, the
                    // client sends no login.
                    sc.Credentials = new NetworkCredential(settingData.smtpUser, settingData.smtpPass);
                }

                //SMTP認証を使うときだけ暗号化通信(STARTTLS)をおこなう: パスワードを平文で送らない
                sc.EnableSsl = settingData.useSmtpAuth;

                //SMTPの接続のタイムアウト時間をミリ秒で取得または設定
                //100秒
                sc.Timeout = 100000;

                //メッセージを送信する
                sc.Send(msg);

                //リソースを解放する
                msg.Dispose();

                // mailOk records that a mail got through; once it is true, a failure only returns
                // false and no longer switches mail sending off.
                mailOk = true;
            }
            catch
            {
                // While mailOk is still false, a failure turns both mail options off through
                // ChkCancel. ChkCancel is run through Invoke on the thread that owns the form,
                // because it changes controls.
                if (!mailOk)
                {
                    simpleDelegate src = new simpleDelegate(ChkCancel);
                    this.Invoke(src);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unchecks both mail options and clears the matching settings, so timeline and mention
        /// mail both stop until they are turned on again; the status label tells the user why.
        /// </summary>
        private void ChkCancel()
        {
            useTLMail.Checked = false;
            useMnMail.Checked = false;
            settingData.useMailSendTimeLine = false;
            settingData.useMailSendMentions = false;
            this.toolStripStatusLabel1.Text = "メール送信失敗。送信を解除しました";
        }

        /// <summary>
        /// SQL処理用文字エスケープ処理
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToSqlEscapeString(string value)
        {
            // Replaces each entry of _sqlTargetString with the entry at the same index in
            // _sqlEscapeString, in array order. Later replacements see the output of earlier ones,
            // so the order of the arrays matters.
            string escapedValue = value;
            for (int i = 0; i < _sqlTargetString.Length; i++)
            {
                escapedValue = escapedValue.Replace(_sqlTargetString[i], _sqlEscapeString[i]);
            }
            return escapedValue;
        }

        /// <summary>
        /// 画像をキャッシュの有無で適切に処理し返す
        /// </summary>
        /// <param name="imageUrl">画像のURL</param>
        /// <param name="screenName">ユーザー名</param>
        /// <returns>画像データ</returns>
        private Image getImageData(string imageUrl, string screenName)
        {
            // Returns null without any lookup when breakFlg is set or when icons are off, meaning
            // iwidth is 0.
            if (breakFlg)
            {
                return null;
            }
            if (iwidth == 0)
            {
                return null;
            }

            string baseImageUrl = imageUrl;
            // Unless the URL already contains "_bigger", "_normal." is swapped for "_mini.", so
            // "abc_normal.png" becomes "abc_mini.png". The rewritten URL is the cache key, the
            // download address and the source of the disk file name.
            if (baseImageUrl.IndexOf("_bigger") == -1)
            {
                baseImageUrl = imageUrl.Replace("_normal.", "_mini.");
            }
            // Disk file names are prefixed with the screen name, so two users whose icons share a
            // file name do not collide.
            string fileName = Path.Combine(imageDirectory, screenName + "_" + Path.GetFileName(baseImageUrl));

            // Lookups go in this order: memory cache, disk file, the IC column of timelineDt and
            // then timelineMn, and only then the network.
            if (imageCash.ContainsKey(baseImageUrl))
            {
                return (Image)imageCash[baseImageUrl];
            }

            // Disk files are read only when logWrite is on; Image.FromFile keeps the file locked
            // while the image is alive.
            if (settingData.logWrite && File.Exists(fileName))
            {
                // Kept like a downloaded icon, so the file is not opened again for every row.
                Image fromFile = Image.FromFile(fileName);
                if (settingData.useCash) imageCash[baseImageUrl] = fromFile;
                return fromFile;
            }

            // The lookups in the tables use the original imageUrl, not the rewritten one, and the
            // URL is escaped for use inside the filter quotes.
            if (timelineDt.Select("[IMGUrl] = '" + ToSqlEscapeString(imageUrl) + "' AND [IC] IS NOT NULL").Length > 0)
            {
                // The same filter runs twice, once to test and once to fetch, and the IC value of
                // the first matching row is returned.
                return (System.Drawing.Image)timelineDt.Select("IMGUrl = '" + ToSqlEscapeString(imageUrl) + "' AND IC IS NOT NULL")[0]["IC"];
            }
            else if (timelineMn.Select("IMGUrl = '" + ToSqlEscapeString(imageUrl) + "' AND IC IS NOT NULL").Length > 0)
            {
                return (Image)timelineMn.Select("IMGUrl = '" + ToSqlEscapeString(imageUrl) + "' AND IC IS NOT NULL")[0]["IC"];
            }

            //画像ダウンロードして適宜処理
            WebClient wc = new WebClient();
            Bitmap img = null;

            try
            {
                // If the download or decode fails, null is returned and nothing is cached or
                // saved.
                // Read into memory, since a Bitmap keeps reading the stream it was made from.
                MemoryStream copy = new MemoryStream();
                using (Stream response = wc.OpenRead(ServiceUrl.Replace(baseImageUrl)))
                {
                    response.CopyTo(copy);
                }
                copy.Position = 0;
                img = new Bitmap(copy);

                // Only the height is tested, and the result is always square: a 48x48 icon with
                // iwidth 24 becomes 24x24, while a 20x20 icon is kept as it is.
                if (img.Height > iwidth)
                {
                    img = new Bitmap(img, new Size(iwidth, iwidth));
                }
                if (settingData.useCash)
                {
                    imageCash.Add(baseImageUrl, img);
                }
                // A file already on disk is not overwritten, so the first saved copy of an icon
                // stays.
                if (settingData.logWrite && !File.Exists(fileName))
                {
                    img.Save(fileName);
                }
            }
            catch
            {
            }
            finally
            {
                wc.Dispose();
            }
            // A failure while caching or saving still returns the decoded image.
            return img;
        }

        /// <summary>
        /// Lays out a timeline grid: sorts descending by column 4, shows columns 1 to 4 only, sizes
        /// column 3 to fill the width and autosizes the rows. Errors are swallowed.
        /// </summary>
        private void bandWidth(C1FlexGrid dgv)
        {
            try
            {
                // Sorting and hiding column 0 happen before the data-source check, so an unbound
                // grid gets them too.
                dgv.Sort(SortFlags.Descending, 4);
                dgv.Cols[0].Visible = false;
                if (dgv.DataSource == null)
                {
                    return;
                }

                int t2width = 0;
                // Worked widths: with ClientSize.Width 814 and iwidth 24, fWidth is 800, which is
                // above 24+193+80=297, so column 3 gets 800-24-193=583. With icons off, the extra
                // 2 gives 800-0-193+2=609. A form too narrow for the test gives column 3 a width
                // of 80.
                int fWidth = ClientSize.Width - 14;
                int exWidth = 0;
                if (iwidth == 0)
                {
                    exWidth = 2;
                }

                if (fWidth > iwidth + 193 + 80)
                {
                    t2width = fWidth - iwidth - 193 + exWidth;
                }
                else
                {
                    t2width = 80;
                }

                if (iwidth > 0)
                {
                    dgv.Cols[1].Visible = true;
                    // The icon column is two pixels wider than the icon.
                    dgv.Cols[1].Width = iwidth + 2;
                }
                else
                {
                    dgv.Cols[1].Visible = false;
                }
                dgv.Cols[2].Width = 83;
                dgv.Cols[3].Width = t2width;
                dgv.Cols[4].Width = 87;
                // Columns 5 to 14 stay bound but hidden, so the grid is expected to carry at least
                // 15 columns.
                dgv.Cols[5].Visible = false;
                dgv.Cols[6].Visible = false;
                dgv.Cols[7].Visible = false;
                dgv.Cols[8].Visible = false;
                dgv.Cols[9].Visible = false;
                dgv.Cols[10].Visible = false;
                dgv.Cols[11].Visible = false;
                dgv.Cols[12].Visible = false;
                dgv.Cols[13].Visible = false;
                dgv.Cols[14].Visible = false;

                //wordwrapをセルに適用
                dgv.Cols[2].Style.WordWrap = true;
                dgv.Cols[3].Style.WordWrap = true;
                dgv.Cols[4].Style.WordWrap = true;
                // Column 4 is shown as a full date and time, in an 8-point font of the grid's
                // family.
                dgv.Cols[4].Format = "yyyy/MM/dd HH:mm:ss";

                dgv.Cols[4].Style.Font = new Font(dgv.Font.FontFamily, 8);

                // C1FlexGridではVisibleが最初から有効のため、Autosizeで問題が発生する。
                dgv.AutoSizeRows();
                if (dgv.Visible == false)
                {
                    dgv.Visible = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Highlights rows whose Status contains "@" followed by curName with the "MensStye" style,
        /// and resets every other row to the default style; row 0 is left as it is.
        /// </summary>
        private void mensColChange(C1FlexGrid grid)
        {
            foreach (Row dgr in grid.Rows)
            {
                if (dgr.Index > 0)
                {
                    string fstr = dgr["Status"].ToString();
                    // IndexOf with a string argument is case-sensitive, so a mention typed in
                    // different letter case gets no highlight.
                    if (fstr.IndexOf("@" + curName) >= 0)
                    {
                        dgr.Style = grid.Styles["MensStye"];
                    }
                    else
                    {
                        dgr.Style = null;
                    }
                }
            }
        }


        /// <summary>
        /// Twitterにポストする(訂正版)
        /// </summary>
        /// <param name="status">ポストする本文</param>
        /// <param name="token">oAuthアクセストークン</param>
        /// <param name="tokenSecret">oAuthアクセストークンシークレット</param>
        /// <returns></returns>
        private bool PostTwitter(string status, string token, string tokenSecret)
        {
            //非同期で投稿しに行き、完了を待てないスレッドはdoeventsしちゃう
            postTwitterDelegate dlg = PostTwitterLogic;

            // BeginInvoke runs PostTwitterLogic on a thread-pool thread, so the network wait does
            // not block the form.
            IAsyncResult ar = dlg.BeginInvoke(status, token, tokenSecret, null, null);

            Application.DoEvents();
            // The loop pumps messages every 100 ms until the post ends. Other event handlers,
            // including another post, can run inside this wait.
            while (ar.IsCompleted == false)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }

            // EndInvoke returns PostTwitterLogic's result and rethrows any exception it raised.
            return dlg.EndInvoke(ar);
        }

        /// <summary>
        /// Twitterにポストする(訂正版)
        /// </summary>
        /// <param name="status">ポストする本文</param>
        /// <param name="token">oAuthアクセストークン</param>
        /// <param name="tokenSecret">oAuthアクセストークンシークレット</param>
        /// <returns></returns>
        private bool PostTwitterLogic(string status, string token, string tokenSecret)
        {
            // The text is percent-encoded by hand for the form body; characters that are not
            // listed, such as letters and non-ASCII text, pass through unchanged.
            string sendData = status;

            //どうやらurlencodeでは置きかえないらしい
            sendData = sendData.Replace("%", "%25");
            // "%" is replaced first, so the % signs added by the later replacements are not
            // encoded again. For example, "a b&c" becomes "a%20b%26c", and the body becomes
            // "status=a%20b%26c".
            sendData = sendData.Replace("@", "%40");
            sendData = sendData.Replace(" ", "%20");
            sendData = sendData.Replace("!", "%21");
            sendData = sendData.Replace("#", "%23");
            sendData = sendData.Replace("$", "%24");
            sendData = sendData.Replace("&", "%26");
            sendData = sendData.Replace("'", "%27");
            sendData = sendData.Replace("(", "%28");
            sendData = sendData.Replace(")", "%29");
            sendData = sendData.Replace("*", "%2A");
            sendData = sendData.Replace("+", "%2B");
            sendData = sendData.Replace(",", "%2C");
            sendData = sendData.Replace("/", "%2F");
            sendData = sendData.Replace(":", "%3A");
            sendData = sendData.Replace(";", "%3B");
            sendData = sendData.Replace("=", "%3D");
            sendData = sendData.Replace("?", "%3F");

            //ポストデータ作成
            sendData = string.Concat("status=", sendData);

            //リプライの場合
            // Kept, so that a reply chosen while this post runs is not cleared below.
            string postReplyId = replyId;
            // The reply id is added only when both reply fields are set and the status still
            // contains "@" plus replyName, so removing the mention from the text posts without a
            // reply link.
            if (replyName.Length != 0 && replyId.Length != 0 && status.Contains("@" + replyName))
            {
                sendData = sendData + "&in_reply_to_status_id=" + replyId;
            }

            // The client takes the current account's tokens from curToken and curTokenSec before
            // the request.
            otw.ConsumerKey = consKey;
            otw.ConsumerSecret = consSecret;
            otw.Token = curToken;
            otw.TokenSecret = curTokenSec;

            // That is one attempt plus up to retryCnt retries, 100 ms apart, after which the post
            // reports failure.
            bool posted = false;
            int retryCount = 0;

            while (posted == false)
            {
                try
                {
                    otw.oAuthWebRequest(oAuthTwitter.Method.POST, postUrl, sendData);
                    posted = true;
                }
                catch (Exception ex)
                {
                    retryCount++;
                    if (retryCount > retryCnt)
                    {
                        return false;
                    }
                    Thread.Sleep(100);
                    continue;
                }
            }

            // Reply state is cleared only on success, so a failed post keeps its reply link for
            // the next try, and only if no other reply was chosen meanwhile.
            if (replyId == postReplyId)
            {
                replyName = string.Empty;
                replyId = string.Empty;
            }

            return true;
        }
        #endregion メール送信メソッド群

        #region バージョン依存以外メソッド群

        /// <summary>
        /// フォームリサイズ時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form1_Resize(object sender, System.EventArgs e)
        {
            // Every timeline grid, including the grid of each SearchTab, is laid out again so that
            // column 3 follows the new width.
            bandWidth(dataGridView1);
            bandWidth(dataGridView2);
            bandWidth(c1FlexGrid1);
            toolStripStatusLabel2.Width = this.Width - 100;

            // uploadPicture is kept 20 pixels in from the bottom-right corner of Panel2.
            uploadPicture.Top = splitContainer1.Panel2.Height - uploadPicture.Height - 20;
            uploadPicture.Left = splitContainer1.Panel2.Width - uploadPicture.Width - 20;
            foreach (TabPage tptar in tabControl4.TabPages)
            {
                if (tptar is SearchTab)
                {
                    bandWidth(((SearchTab)tptar).dataGridView3);
                }
            }
        }

        /// <summary>
        /// ユーザーの発言ダイレクトメッセージと言及を検索する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void utl_Click(object sender, System.EventArgs e)
        {
            // Opens a new search tab for the user in tmpName. For "abc", the box is set to "@abc",
            // and both "@abc" and "abc" are added to the search history when missing.
            SearchTab sp = new SearchTab();
            SetSearchTabStatus(sp);
            sp.textBox3.Text = "@" + tmpName;
            //検索IDスレヒス更新
            if (!settingData.searchHistory.Contains(sp.textBox3.Text))
            {
                settingData.searchHistory.Add(sp.textBox3.Text);
            }
            if (!settingData.searchHistory.Contains(sp.textBox3.Text.Replace("@", string.Empty)))
            {
                settingData.searchHistory.Add(sp.textBox3.Text.Replace("@", string.Empty));
            }
            // tabIndex takes the page count before the add, which is the index the new page
            // receives.
            sp.tabIndex = tabControl4.TabPages.Count;

            tabControl4.TabPages.Add(sp);
            tabControl4.SelectedTab = sp;
            sp.comboBox2.SelectedIndex = (int)STtype.UserName;
            // A search is the lookup run for this new tab.
            getTline((int)UpdType.Search);
        }

        private void st_OnUInfoGetButtonDown(object sender, System.EventArgs e)
        {
            // Only checks that a user name was typed; an empty box or a lone "@" shows an error
            // and stops.
            SearchTab st = (SearchTab)tabControl4.SelectedTab;

            if (st.textBox3.Text.Trim().Length == 0 ||
                st.textBox3.Text.Trim().Equals("@"))
            {
                MessageBox.Show(this, "ユーザー名を入力してください", "エラー",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }

        /// <summary>
        /// Click…RetweetFormat1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ret2_Click(object sender, System.EventArgs e)
        {
            // Builds a quoted post. With retweetMark "RT", tmpName "abc" and tmpStatus "hi[↩]",
            // the box becomes "RT @abc:hi", and the caret goes to the start so text can be typed
            // before the quote.
            this.textBox1.Text = settingData.retweetMark + " @" + tmpName + ":" + tmpStatus.Replace("[↩]", string.Empty);
            // With InReplyToRT, the quote is also linked as a reply, which PostTwitterLogic keeps
            // only while the text still contains "@" plus tmpName.
            if (settingData.InReplyToRT)
            {
                replyName = tmpName;
                replyId = tmpId;
            }
            textBox1.SelectionStart = 0;
            textBox1.Focus();
        }

        /// <summary>
        /// Click…RetweetFormat2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ret3_Click(object sender, System.EventArgs e)
        {
            // The box is replaced by the status's web address, built from tmpName and tmpId.
            this.textBox1.Text = string.Format("http://twitter.com/{0}/status/{1}", tmpName, tmpId);
            textBox1.SelectionStart = 0;
            if (settingData.InReplyToRT)
            {
                replyName = tmpName;
                replyId = tmpId;
            }
            textBox1.Focus();
        }

        /// <summary>
        /// ツイート削除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void del_Click(object sender, System.EventArgs e)
        {
            // The row is taken before the confirm box: rows the stream adds while it is open move
            // it down the grid.
            DataRow row = ((DataRowView)tmpLine.Rows[tmpLineNo].DataSource).Row;
            if (MessageBox.Show(this, "削除してもよろしいですか？", "確認",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.OK)
            {
                return;
            }
            postFromId(0, tmpId);
            // Removing through row.Table reaches whichever table holds the row, so the grid drops
            // it without a reload.
            row.Table.Rows.Remove(row);
        }

        /// <summary>
        /// 公式リツイート
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ret1_Click(object sender, System.EventArgs e)
        {
            if (MessageBox.Show(this, "公式リツイートしてもよろしいですか？", "確認",
            MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.OK)
            {
                return;
            }
            // Type 1 selects retUrl in postFromId.
            postFromId(1, tmpId);
        }

        /// <summary>
        /// 指定ＩＤに対して処理種別に応じたPOSTを行う
        /// </summary>
        /// <param name="postType"></param>
        /// <param name="targetId"></param>
        private void postFromId(int postType, string targetId)
        {

            // DoEvents lets the label repaint before the blocking request, and lets a pending stop
            // request set breakFlg.
            toolStripStatusLabel1.Text = "処理中";
            Application.DoEvents();

            if (breakFlg)
            {
                return;
            }
            string postUrlStr = string.Empty;

            // The id is sent twice: in the URL, through the format string for the chosen type, and
            // in the body.
            string sendData = string.Format("id={0}", targetId);
            // Types: 0 delUrl, 1 retUrl, 2 fabUrl, 3 fabdelUrl, 4 blockUrl, 5 unblockUrl; any
            // other value leaves the URL empty.
            switch (postType)
            {
                case 0:
                    postUrlStr = string.Format(delUrl, targetId);
                    break;
                case 1:
                    postUrlStr = string.Format(retUrl, targetId);
                    break;
                case 2:
                    postUrlStr = string.Format(fabUrl, targetId);
                    break;
                case 3:
                    postUrlStr = string.Format(fabdelUrl, targetId);
                    break;
                case 4:
                    postUrlStr = string.Format(blockUrl, targetId);
                    break;
                case 5:
                    postUrlStr = string.Format(unblockUrl, targetId);
                    break;
            }
            try
            {
                toolStripStatusLabel2.Text = string.Empty;
                otw.ConsumerKey = consKey;
                otw.ConsumerSecret = consSecret;
                otw.Token = curToken;
                otw.TokenSecret = curTokenSec;

                bool posted = false;
                int retryCount = 0;

                while (posted == false)
                {
                    try
                    {
                        otw.oAuthWebRequest(oAuthTwitter.Method.POST, postUrlStr, sendData);
                        posted = true;
                    }
                    catch
                    {
                        // Types 4 and 5 give up on the first failure, with no retry and no
                        // message.
                        if (postType == 4 || postType == 5)
                        {
                            return;
                        }
                        // Other types retry up to retryCnt times and show the attempt number. For
                        // example, with retryCnt 3 the fourth failure shows the failure text in
                        // toolStripStatusLabel2 and stops.
                        retryCount++;
                        if (retryCount > retryCnt)
                        {
                            toolStripStatusLabel2.Text = "POSTに失敗しました";
                            return;
                        }
                        toolStripStatusLabel1.Text = string.Format("APIエラー、リトライ{0}回目", retryCount);
                        Application.DoEvents();
                        // breakFlg is checked after each pump, so a stop request ends the retries.
                        if (breakFlg)
                        {
                            return;
                        }
                        continue;
                    }
                }
            }
            catch
            {
                MessageBox.Show("予期せぬエラーが発生しました");
                return;
            }
            finally
            {
                // The finally clears the progress label on every return inside the try, including
                // the early returns from the loop.
                toolStripStatusLabel1.Text = string.Empty;
            }
        }

        /// <summary>
        /// Click…ReplyFormat
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void res_Click(object sender, System.EventArgs e)
        {
            // The reply prefix goes before any text already typed. In a SearchTab whose
            // lastSearchType is 8, the prefix is "D @name " instead of "@name ".
            if (tabControl4.SelectedTab is SearchTab)
            {
                SearchTab stmp = (SearchTab)tabControl4.SelectedTab;
                if (stmp.lastSearchType == 8)
                {
                    this.textBox1.Text = "D @" + tmpName + " " + this.textBox1.Text;
                }
                else
                {
                    this.textBox1.Text = "@" + tmpName + " " + this.textBox1.Text;
                }
            }
            else
            {
                this.textBox1.Text = "@" + tmpName + " " + this.textBox1.Text;
            }
            // The reply target is recorded each time, so PostTwitterLogic can link the next post
            // as a reply.
            replyName = tmpName;
            replyId = tmpId;
        }

        /// <summary>
        /// タブコントロールが切り替わった場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Runs on each tab change; besides updating tab-specific menus, it copies the
            // settings-tab controls into settingData.
            if (tabControl4.SelectedIndex == 1)
            {
                this.tabColorDraw = false;
            }

            //2009/4/21 [Add]Hit数表示数表示
            settingData.tlCount = (int)numericUpDown3.Value;

            // add 2009/5/8 テスト用フラグ作成
            settingData.useCash = checkBox1.Checked;

            //add2008/10/01
            if (checkBox2.Checked != settingData.viewIcon)
            {
                // Only a change of the icon option resizes. Turning it on sets iwidth to 24 and
                // reloads icons for the bound tables. Turning it off sets iwidth to 0, so
                // getImageData returns null and bandWidth hides column 1.
                if (checkBox2.Checked)
                {
                    iwidth = 24;
                    imageReload();
                }
                else
                {
                    iwidth = 0;
                }
                bandWidth(dataGridView1);
                bandWidth(dataGridView2);
                bandWidth(c1FlexGrid1);
            }
            settingData.viewIcon = checkBox2.Checked;
            settingData.retweetMark = this.textBox4.Text.Trim();
            settingData.membersIndex = comboBox1.SelectedIndex;
            // UserList is copied into an array of Members.
            settingData.memberCollection = (Members[])UserList.ToArray(typeof(Members));

            //Tokenでキー情報を得る。
            if (comboBox1.SelectedIndex >= 0)
            {
                Members m = (Members)comboBox1.SelectedValue;

                // Switching to another account rebuilds per-account state in a fixed order: stop
                // the stream, reset the since ids, unbind and clear the tables, take the new
                // tokens, then reload both timelines and restart the stream.
                if (curName != m.screen_name)
                {
                    // The old stream stops first, and DoEvents then lets pending messages run
                    // before the state is reset.
                    otw.stopOAuthWebStream();

                    Application.DoEvents();

                    //Since Log
                    lastId = 0;

                    //Since Log(at reply)
                    mnlastId = 0;

                    //clear dataGridView           
                    dataGridView1.DataSource = clearDt;
                    // The grids are bound to clearDt before timelineDt and timelineMn are cleared.
                    bandWidth(dataGridView1);
                    timelineDt.Clear();
                    timelineMn.Clear();

                    dataGridView2.DataSource = clearDt;
                    bandWidth(dataGridView2);

                    curName = m.screen_name;
                    curToken = m.token;
                    curTokenSec = m.tokensecret;

                    //add 09/11/25 リストリスト取得
                    simpleDelegate sd = new simpleDelegate(getListList);
                    // The list of lists loads on a thread-pool thread, while the two timelines
                    // load here.
                    sd.BeginInvoke(null, null);

                    getTline(0);
                    getTline(1);

                    otw.ConsumerKey = consKey;
                    otw.ConsumerSecret = consSecret;
                    otw.Token = curToken;
                    otw.TokenSecret = curTokenSec;

                    // A fresh Guid is set as UniqKey for each new stream.
                    connectToken = Guid.NewGuid();
                    otw.UniqKey = connectToken;
                    otw.startOAuthWebStream("https://userstream.twitter.com/1.1/user.json", string.Empty);   //Twitter
                }

                // The account name appears in the title only when more than one account is
                // registered.
                if (settingData.memberCollection.Length > 1)
                {
                    this.Text = string.Format(settingData.TitleBarDisp, "(" + curName + ")");
                }
                else
                {
                    this.Text = string.Format(settingData.TitleBarDisp, string.Empty);
                }
            }
            else
            {
                this.Text = string.Format(settingData.TitleBarDisp, string.Empty);
            }

            if (tabControl4.SelectedTab == tabPage1)
            {
                bandWidth(dataGridView1);
            }

            if (tabControl4.SelectedTab == tabPage2)
            {
                bandWidth(dataGridView2);
            }

            //ボタン表示書き換え
            button1.Text = "POST";

            // The pause item is hidden first, then shown again only for tabPage1, tabPage2 and
            // tabPage5, checked from the flag of that tab.
            PauseToolStripMenuItem.Visible = false;

            //検索欄押されたらパワーアップ
            if (tabControl4.SelectedTab is SearchTab)
            {
                button1.Text = "POST/RELOAD";
                bandWidth(((SearchTab)tabControl4.SelectedTab).dataGridView3);
                CloseTabToolStripMenuItem.Visible = true;
                TabSaveToolStripMenuItem.Visible = true;
                TabSaveToolStripMenuItem.Checked = ((SearchTab)tabControl4.SelectedTab).SavedTab;
            }
            else if (tabControl4.SelectedTab is IWNTwitTab)
            {
                CloseTabToolStripMenuItem.Visible = true;
                TabSaveToolStripMenuItem.Visible = false;
            }
            else
            {
                CloseTabToolStripMenuItem.Visible = false;
                TabSaveToolStripMenuItem.Visible = false;
            }

            if (tabControl4.SelectedTab == tabPage1)
            {
                PauseToolStripMenuItem.Visible = true;
                PauseToolStripMenuItem.Checked = this.PauseHome;
            }
            else if (tabControl4.SelectedTab == tabPage2)
            {
                PauseToolStripMenuItem.Visible = true;
                PauseToolStripMenuItem.Checked = this.PauseMens;
            }
            else if (tabControl4.SelectedTab == tabPage5)
            {
                PauseToolStripMenuItem.Visible = true;
                PauseToolStripMenuItem.Checked = this.PauseSearch;
            }

            // The mail and SMTP fields are read back on each tab change, so MailSendSub uses the
            // edited values once the user leaves the settings tab.
            settingData.smtpServer = smtpServerText.Text;
            settingData.useMailSendTimeLine = useTLMail.Checked;
            settingData.useMailSendMentions = useMnMail.Checked;
            settingData.smtpUser = userIDText.Text;
            settingData.smtpPass = passwordText.Text;
            settingData.useMailSendTimeLineFilter = mailFilterText.Text;
            settingData.mailMargin = (int)mailTimeSpan.Value;
            settingData.mailSendTo = sendToAddrText.Text;
            settingData.usePopBeforeSmtp = usePbS.Checked;
            settingData.smtpServerPort = (int)portNumber.Value;
            settingData.fromAddr = fromAddr.Text;
            settingData.popServer = popServer.Text;
            settingData.popServerPort = (int)popPortNo.Value;
            settingData.useSmtpAuth = useSmtpAuth.Checked;

            settingData.autoReload = checkBox3.Checked;
            settingData.updateShowMainWindow = checkBox4.Checked;

            settingData.logWrite = chkLogWrite.Checked;
            settingData.constHushTag = FooterText.Text.Trim();

            //追加分
            settingData.nameVisibleType = nameVisibleList.SelectedIndex;
            settingData.MoreReadNotClear = MoreReadCheck.Checked;
            settingData.showClientName = showClientCheck.Checked;
            settingData.ShowUserReTweet = ShowUserReTweet.Checked;
            settingData.InReplyToRT = InReplyToRT.Checked;
            settingData.jpSearchFlg = jpSearchCheck.Checked;
            settingData.MensColorChange = MensColorChg.Checked;
            settingData.InTaskTray = inTasnkTray.Checked;

            settingData.FontChange = fontChangeCheck.Checked;
            settingData.fontFormTarget = fontTargetCheck.Checked;
            settingData.chgTcoMode = chgTcoModeChk.Checked;
            settingData.chgShortUrlMode = chgShortUrl.Checked;

            settingData.ShowSelection = ViewSelection.Checked;
            settingData.deleteEnable = deleteEnable.Checked;
            settingData.retweetSourceDisp = rtViewSource.Checked;
            settingData.logMaxTL = (int)logMaxLineN.Value;
            settingData.logMaxSC = (int)scMaxLineN.Value;
            settingData.PostEnter = postEnterCheck.Checked;

            if (NgWordText.Text.Trim().Length > 0)
            {
                // Words are split on commas and kept exactly as typed: "foo, bar" gives "foo" and
                // " bar", and empty pieces stay in the list.
                ArrayList al = new ArrayList();
                string[] strSpl = NgWordText.Text.Split(',');
                foreach (string skey2 in strSpl)
                {
                    al.Add(skey2);
                }
                settingData.NgWords = (string[])al.ToArray(typeof(string));
            }
            else
            {
                settingData.NgWords = new string[0];
            }

            //フォント
            if (this.settingTabShown)
            {
                // Fonts change only when the previous tab was the settings tab, because
                // settingTabShown is updated at the very end. They also change only when a font
                // setting differs from the last applied one.
                if (backFontChg != settingData.FontChange ||
                    backFontName != settingData.fontFamily ||
                    backFontSize != settingData.fontSize ||
                    backFontTarget != settingData.fontFormTarget)
                {
                    if (settingData.FontChange)
                    {
                        // The grid font takes the chosen family and size in the unit of defFont1;
                        // the form font keeps its default size and changes family only.
                        chgFont1 = new Font(settingData.fontFamily, settingData.fontSize, FontStyle.Regular, defFont1.Unit);
                        this.dataGridView1.Font = chgFont1;
                        this.dataGridView2.Font = chgFont1;
                        this.c1FlexGrid1.Font = chgFont1;
                        foreach (TabPage tptar in tabControl4.TabPages)
                        {
                            if (tptar is SearchTab)
                            {
                                ((SearchTab)tptar).dataGridView3.Font = chgFont1;
                            }
                        }

                        if (settingData.fontFormTarget)
                        {
                            chgFontForm = new Font(settingData.fontFamily, defFontForm.Size, FontStyle.Regular, defFont1.Unit);
                            this.Font = chgFontForm;
                        }
                        else
                        {
                            this.Font = defFontForm;
                        }
                    }
                    else
                    {
                        this.dataGridView1.Font = defFont1;
                        this.dataGridView2.Font = defFont1;
                        this.c1FlexGrid1.Font = defFont1;
                        foreach (TabPage tptar in tabControl4.TabPages)
                        {
                            if (tptar is SearchTab)
                            {
                                ((SearchTab)tptar).dataGridView3.Font = defFont1;
                            }
                        }
                        this.Font = defFontForm;
                    }
                    // 適用した値を次の比較の「変更前」にする(元に戻した時も適用されるように)
                    backFontChg = settingData.FontChange;
                    backFontName = settingData.fontFamily;
                    backFontSize = settingData.fontSize;
                    backFontTarget = settingData.fontFormTarget;
                }
            }

            // Records whether the tab now open is the settings tab, for use by the next call.
            settingTabShown = (tabControl4.SelectedTab == tabPage3);
        }

        /// <summary>
        /// Reloads icons in both bound timeline tables, then autosizes the rows of both grids.
        /// </summary>
        private void imageReload()
        {
            DataTable dt1 = (DataTable)dataGridView1.DataSource;
            if (dt1 != null)
            {
                reloadImage(dt1);
            }
            DataTable dt2 = (DataTable)dataGridView2.DataSource;
            if (dt2 != null)
            {
                reloadImage(dt2);
            }

            dataGridView1.AutoSizeRows();
            dataGridView2.AutoSizeRows();
        }

        private void changeShortUrlAll(DataTable dt)
        {

            // stillChangeUrl blocks a second run while one is in progress, and the finally always
            // clears it.
            if (stillChangeUrl)
            {
                return;
            }

            try
            {
                //再度実行エラー回避
                stillChangeUrl = true;

                //処理時間短縮のために新しいつぶやきからURLを解決する
                DataRow[] dra = dt.Select("IsChanged=false", "Time DESC");

                // Rows whose IsChanged is false are processed newest first.
                foreach (DataRow dr1 in dra)
                {
                    // The pattern matches http or https followed by printable ASCII, stopping at
                    // spaces, parentheses, quotes, angle brackets and anything past ASCII.
                    Regex re = new Regex("(http|https):([^\\x00-\\x20()\"<>\\x7F-\\uFFFF])*");

                    MatchCollection mc = re.Matches(dr1["Status"].ToString());
                    try
                    {
                        foreach (Match ma in mc)
                        {
                            // Each match is replaced by whatever getRealUrl returns; if that call
                            // throws, the rest of the row's URLs are left unchanged.
                            dr1["Status"] = dr1["Status"].ToString().Replace(ma.Value, getRealUrl(ma.Value));
                        }
                        dr1["IsChanged"] = true;

                    }
                    catch (WebException webEx)
                    {
                        // A timeout leaves IsChanged false, so the row is tried again on the next
                        // call; any other error marks the row done, and it is not retried.
                        if (webEx.Status != WebExceptionStatus.Timeout)
                        {
                            dr1["IsChanged"] = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        dr1["IsChanged"] = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                stillChangeUrl = false;
            }
        }
        #endregion 2014/10/21 バージョン依存以外メソッド群
    }
}
