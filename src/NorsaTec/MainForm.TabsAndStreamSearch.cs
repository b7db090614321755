/*
 * Handles the main form's tab commands and stream search: closing, saving and pausing timeline
 * tabs, checking the version, picking a font, and dropping an image for upload. Saved search tabs
 * are kept in tabList under numbers taken from tabListIndex, and each change to tabList is copied
 * into settingData.SavedTabInfo. Stream search builds a filter query from textBox3 and comboBox2
 * and passes it to otw_s. It tags each run with a new Guid, so that the reader in oAuthTStream
 * stops once a newer search replaces it. Pausing makes an empty table with the same columns and,
 * on resume, merges it into the shown table and refreshes the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using NorsaTecIPlugin;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using oAuthLib;
namespace NorsaTec
{
    public partial class MainForm : Form
    {
        public static Dictionary<string, string> listData = new Dictionary<string, string>();
        public static bool listLoaded = false;
        static string[] _sqlTargetString = new string[] { "'", "[" };
        static string[] _sqlEscapeString = new string[] { "''", "[[]" };

        delegate void boolDelegate(bool check);
        delegate void dataGridAddRow(C1.Win.C1FlexGrid.C1FlexGrid fx,DataTable dt, DataRow dr);
        delegate void dataGridChangeDelegate(C1.Win.C1FlexGrid.C1FlexGrid grid, DataTable targetDt);
        delegate void datalogWrite(DataRow dr);
        delegate void deleteRowDelegate(DataTable targetDt, string delId);
        delegate void errorSend(Exception ex);
        delegate DataRow getNewRowDelegate(DataTable dt);
        private delegate void getTwitterDelegate(NorsaTecIPlugin.IWNTwitTab tab, oAuthTwitter.Method method, string url, string param, string id);
        private delegate void NotSyncWebDataReturns(string id, string data);
        private delegate bool postTwitterDelegate(string status, string token, string tokenSecret);
        private delegate bool postTwitterWithImageDelegate(string status, string image, string token, string tokenSecret);
        delegate void simpleDelegate();
        delegate void statusView(string status);
        delegate void updateDataDelegate(int type);
        delegate void updateDataDelegateOrigin(int type,int comboBox2Index);
        delegate void updateImageDelegate(DataTable dt);
        delegate void writeMessage(string message);

        /// <summary>
        /// Closes every search tab and each IWNTwitTab that has a flag besides Message. A saved
        /// search tab closes only if the user agrees, and closing it also drops its saved entry.
        /// </summary>
        private void UnLoadTabToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool asked = false;
            bool closeSaved = false;
            // 閉じると一覧が詰まるので、コピーを回す(Monoでは次のタブが飛ばされる)
            foreach (TabPage tp in new System.Collections.ArrayList(tabControl4.TabPages))
            {
                if (tp is SearchTab)
                {
                    if (((SearchTab)tp).SavedTab)
                    {
                        // The confirmation is asked at most once per call; the answer in closeSaved
                        // then applies to every saved tab that follows.
                        if (asked == false)
                        {
                            // Button2 is the default, so pressing Enter keeps saved tabs open.
                            if (MessageBox.Show(this, "保存済タブも閉じますか？\r\n（保存設定は解除されます）", "確認"
                                , MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                            {
                                closeSaved = true;
                            }
                            asked = true;
                        }
                        if (closeSaved)
                        {
                            tabList.Remove(((SearchTab)tp).SavedTabInfoNo);
                            // 設定にも反映する(TabSaveToolStripMenuItem_Clickと同じ)
                            settingData.SavedTabInfo = new TabInfo[tabList.Count];
                            tabList.Values.CopyTo(settingData.SavedTabInfo, 0);
                            // The tab is disposed only after its entry has left tabList and the
                            // settings array, so the settings no longer list it.
                            tp.Dispose();
                        }
                    }
                    else
                    {
                        // An unsaved search tab is disposed without any prompt.
                        tp.Dispose();
                    }
                }
                else if (tp is IWNTwitTab)
                {
                    // OR-ing in Message gives Message only when stype has no other flag. A tab
                    // typed exactly Message, or with no flag, stays open; any tab with another
                    // flag closes.
                    if ((((IWNTwitTab)tp).stype | IWNTwitType.Message) != IWNTwitType.Message)
                    {
                        tp.Dispose();
                    }
                }
            }
        }

        private void CloseTabToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tabControl4.SelectedTab is SearchTab)
            {
                tabControl4.SelectedTab.Dispose();
            }
            else if (tabControl4.SelectedTab is IWNTwitTab)
            {
                tabControl4.SelectedTab.Dispose();
            }
        }

        /// <summary>
        /// Toggles whether the selected search tab is saved. The cast needs the selected tab to be
        /// a SearchTab and throws otherwise.
        /// </summary>
        private void TabSaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SearchTab st = (SearchTab)tabControl4.SelectedTab;
            if (st.SavedTab == false)
            {
                // Incrementing before use gives each newly saved tab a fresh key. The same number
                // is stored on the tab, so unsaving or closing it removes exactly its entry.
                tabListIndex += 1;
                TabInfo ti = new TabInfo();
                ti.lastSearchIndex = st.comboBox2.SelectedIndex;
                ti.lastSearchTarm = st.textBox3.Text.Trim();
                st.SavedTabInfoNo = tabListIndex;
                tabList.Add(tabListIndex, ti);
            }
            else
            {
                tabList.Remove(st.SavedTabInfoNo);
            }
            // The flag flips only after tabList is updated, and the menu check mark follows the
            // new value.
            st.SavedTab = !(st.SavedTab);

            TabSaveToolStripMenuItem.Checked = st.SavedTab;
            // The settings array is rebuilt from scratch at the current count, so after each
            // toggle it mirrors tabList.
            settingData.SavedTabInfo = new TabInfo[tabList.Count];
            tabList.Values.CopyTo(settingData.SavedTabInfo, 0);
        }
             
            
        private void button5_Click(object sender, EventArgs e)
        {
            checkVersion();
        }

        /// <summary>
        /// Posts the running assembly's version to the check URL and compares the reply with it as
        /// System.Version values. A failed request, or a reply that does not parse as a version,
        /// lands in the catch and shows the failure message.
        /// </summary>
        private void checkVersion()
        {
            string url = "http://labo.example/checkver/";
            string postStr = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            try
            {
                // The answer is the number of the newest version.
                string res = GetWebDataWithPost(url, Encoding.UTF8, postStr);
                if (new Version(res.Trim()) > new Version(postStr))
                {
                    MessageBox.Show("新しいバージョン(Ver." + res.Trim() + ")があります。");
                }
                else
                {
                    MessageBox.Show("最新バージョン(Ver." + postStr + ")です。");
                }
            }
            catch
            {
                MessageBox.Show("取得に失敗しました。");
            }
        }
        /// <summary>
        /// Selects the tab whose header contains the pointer on any button press, right clicks
        /// included. Commands that act on SelectedTab then act on the tab that was clicked.
        /// </summary>
        private void tabControl4_MouseDown(object sender, MouseEventArgs e)
        {
            for (int i=0;i<tabControl4.TabCount;i++)
            {
                if (tabControl4.GetTabRect(i).Contains(e.X, e.Y))
                {
                    tabControl4.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Colours a newly added row that mentions the current user, but only while MensColorChange
        /// is on. The grid row is taken at NewIndex plus one, so list item 0 is checked at grid row
        /// 1.
        /// </summary>
        private void dataGridView1_AfterDataRefresh(object sender, ListChangedEventArgs e)
        {
            if (settingData.MensColorChange && e.ListChangedType == ListChangedType.ItemAdded && dataGridView1.Rows[e.NewIndex + 1]["Status"].ToString().Contains("@" + curName))
            {
                dataGridView1.Rows[e.NewIndex + 1].Style = dataGridView1.Styles["MensStye"];
            }
        }

        /// <summary>
        /// Seeds the dialog with the saved family and size. settingData changes only when the user
        /// confirms with OK, and sizes above 20 points cannot be chosen.
        /// </summary>
        private void fontSetButton_Click(object sender, EventArgs e)
        {
            FontDialog fd = new FontDialog();
            fd.ShowEffects = false;
            fd.ShowColor = false;
            fd.ShowApply = false;
            fd.AllowScriptChange = false;
            fd.AllowSimulations = true;
            fd.AllowVectorFonts = true;
            fd.AllowVerticalFonts = false;
            fd.FontMustExist = true;
            fd.Font = new Font(settingData.fontFamily, settingData.fontSize);
            fd.MaxSize = 20;
            if (fd.ShowDialog(this) == DialogResult.OK)
            {
                settingData.fontFamily = fd.Font.FontFamily.Name;
                settingData.fontSize = fd.Font.Size;
            }
            fd.Dispose();
        }

        /// <summary>
        /// The font button and the target check can be used only while font change is on.
        /// </summary>
        private void fontChangeCheck_CheckedChanged(object sender, EventArgs e)
        {
            this.fontSetButton.Enabled = this.fontChangeCheck.Checked;
            this.fontTargetCheck.Enabled = this.fontChangeCheck.Checked;
        }

        /// <summary>
        /// Starts a stream search. A running stream is told to stop first, and DoEvents lets
        /// pending UI messages run before the new request is built.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {

            oAuthTwitter.Method method = oAuthTwitter.Method.POST;
            string url = "https://stream.twitter.com/1/statuses/filter.json";

            if (otw_s.Connectiong == true)
            {
                otw_s.stopOAuthWebStream();
                Application.DoEvents();
            }

            // An empty term returns here, after any old stream has already been told to stop.
            if (textBox3.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "検索条件を入力してください", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
                return;
            }

            otw_s.type = comboBox2.SelectedIndex;
            string postData = String.Empty;

            // Mode 0 tracks the term as keywords and mode 1 follows one user. Any other index
            // sends no filter parameter.
            if (comboBox2.SelectedIndex == 0)
            {
                postData = "track=" + twEnc(textBox3.Text.Trim());
            }
            else if (comboBox2.SelectedIndex == 1)
            {
                statusMessage2("ユーザーID取得中・・・");
                Application.DoEvents();
                try
                {
                    // The screen name is resolved to a numeric id for the follow parameter. "@abc"
                    // is stripped to "abc", and the id from the reply becomes follow=<id>.
                    string res = otw.oAuthWebRequest(oAuthTwitter.Method.GET,
                        "https://api.twitter.com/1.1/users/show.json?screen_name=" + twEnc(textBox3.Text.Trim().Replace("@", String.Empty)),
                        String.Empty);
                    JObject jo = JObject.Parse(res);
                    postData = "follow=" + getStringValue(jo, "id");
                }
                catch
                {
                    // A failed lookup or parse aborts the start while the search controls are
                    // still enabled.
                    MessageBox.Show(this, "ユーザーID取得に失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
                    return;
                }
                finally
                {
                    // The status line is cleared whether the lookup worked or not.
                    statusMessage2(String.Empty);
                }
            }

            button7.Enabled = false;
            button8.Enabled = true;
            comboBox2.Enabled = false;
            textBox3.Enabled = false;
            timelineSc.Rows.Clear();
            bandWidth(c1FlexGrid1);
            // A fresh Guid is stored on both the form and otw_s before starting. WebResponseStream
            // captures UniqKey when it begins and leaves its loop once the key differs, so a
            // reader left from an earlier search stops delivering lines.
            this.searchToken = Guid.NewGuid();
            otw_s.UniqKey = this.searchToken;

            otw_s.startOAuthWebStream(method, url, postData);

        }

        private void button8_Click(object sender, EventArgs e)
        {
            s_ButtonEnable();
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(ServiceUrl.Replace("http://labo.example/?cid=56904"));
        }

        private void button9_Click(object sender, EventArgs e)
        {
            timelineSc.Rows.Clear();
        }

        /// <summary>
        /// Toggles pausing for the selected timeline tab; only tabPage1, tabPage2 and tabPage5
        /// change state.
        /// </summary>
        private void PauseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool paused = false;
            if (tabControl4.SelectedTab == tabPage1)
            {
                PauseHome = !PauseHome;
                paused = PauseHome;
                if (paused)
                {
                    // DataTable.Clone copies only the columns, so the held table starts empty.
                    timelineDtCpy = timelineDt.Clone();
                }
                else
                {
                    // The selected row is shifted by the number of held rows before scrolling.
                    // With row 3 selected and 10 held rows, ShowCell targets row 13.
                    int pointInfo = dataGridView1.Selection.r1;
                    pointInfo += timelineDtCpy.Rows.Count;
                    timelineDt.Merge(timelineDtCpy);
                    gridUpdate(dataGridView1, timelineDt);
                    timelineDtCpy.Dispose();
                    dataGridView1.ShowCell(pointInfo,-1);
                }
            }
            else if (tabControl4.SelectedTab == tabPage2)
            {
                PauseMens = !PauseMens;
                paused = PauseMens;
                if (paused)
                {
                    timelineMnCpy = timelineMn.Clone();
                }
                else
                {
                    // Unlike the home tab, mentions and search resume without moving the view.
                    timelineMn.Merge(timelineMnCpy);
                    gridUpdate(dataGridView2, timelineMn);
                    timelineMnCpy.Dispose();
                }
            }
            else if (tabControl4.SelectedTab == tabPage5)
            {
                PauseSearch = !PauseSearch;
                paused = PauseSearch;
                if (paused)
                {
                    timelineScCpy = timelineSc.Clone();
                }
                else
                {
                    timelineSc.Merge(timelineScCpy);
                    gridUpdate(c1FlexGrid1, timelineSc);
                    timelineScCpy.Dispose();
                }
            }

            if (paused)
            {
                // The "(P)" suffix marks a paused tab; resuming removes every "(P)" from its text.
                tabControl4.SelectedTab.Text += "(P)";
            }
            else
            {
                tabControl4.SelectedTab.Text = tabControl4.SelectedTab.Text.Replace("(P)", String.Empty);
            }
            statusMessage2(String.Empty);
            PauseToolStripMenuItem.Checked = paused;
        }

        /// <summary>
        /// Shows a popup about Japanese text in stream search each time the term box gets focus.
        /// </summary>
        private void textBox3_Enter(object sender, EventArgs e)
        {
            Point po = new Point(this.Left + 200, this.Top + 100);
            Help.ShowPopup(textBox3, "StreamSearchはTwitterの仕様上、日本語によるつぶやき検索ができません。\r\nご注意ください（日本語での検索は通常のSearchを使用してください）", po);
        }

        /// <summary>
        /// Double-clicking the preview drops the attached image: it is disposed and hidden.
        /// </summary>
        private void uploadPicture_DoubleClick(object sender, EventArgs e)
        {
            if (uploadPicture.Image != null) uploadPicture.Image.Dispose();
            uploadPicture.Image = null;
            uploadPicture.Visible = false;
        }

        /// <summary>
        /// Only file drops are accepted; any other dragged data gets the no-drop effect.
        /// </summary>
        private void textBox1_DragEnter(object sender, DragEventArgs e)
        {

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.All;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Loads the first dropped file as the upload image and keeps its path in Tag; any further
        /// files are ignored.
        /// </summary>
        private void textBox1_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                string[] filePath = (string[])e.Data.GetData(DataFormats.FileDrop, false);

                if (filePath.Length > 0)
                {
                    Image img = Image.FromFile(filePath[0]);
                    // The old image is disposed only after the new one has loaded, so a failed
                    // load jumps to the catch before this line.
                    if (uploadPicture.Image != null) uploadPicture.Image.Dispose();
                    uploadPicture.Image = img;
                    uploadPicture.Visible = true;
                    uploadPicture.BringToFront();
                    uploadPicture.Tag = filePath[0];
                }
            }
            catch
            {
                // A file that does not load as an image hides the preview.
                uploadPicture.Image = null;
                uploadPicture.Visible = false;
            }
        }
    }
}
