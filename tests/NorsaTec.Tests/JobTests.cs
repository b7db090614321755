using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using TwitterServer;
using Xunit;

namespace NorsaTec.Tests
{
    /// <summary>
    /// The main window's other jobs on the stand-in: search tabs, logs, fonts, short URLs, version and
    /// rate limit, shortcuts, the tray.
    /// </summary>
    public class JobTests
    {
        const string Update = "https://api.twitter.com/1.1/statuses/update.json";

        /// <summary>Starts alice's window and waits until home and mentions are loaded.</summary>
        internal static MainForm Start(Action<Setting> tweak = null)
        {
            // The setting is written to disk before Ui.Start so the window reads it at startup. A
            // tweak therefore must change the setting before this write, not after the form
            // exists.
            Setting setting = Service.AliceSetting();
            if (tweak != null) tweak(setting);
            Service.Write(setting);
            MainForm form = Ui.Start();
            // dave's 1008 comes only from the mentions load
            Ui.Wait(() => Ui.Get<DataTable>(form, "timelineMn").Select("Id=1008").Length == 1 && Ui.Get<Hashtable>(form, "tokenDic").Count == 0);
            return form;
        }

        internal static string Post(string token, string secret, string text)
        {
            return Service.Post(token, secret, Update, "status=" + Uri.EscapeDataString(text));
        }

        static string Ids(DataTable dt, string col = "Id")
        {
            // The ids are sorted as strings, not as numbers, so the expected strings are written
            // in that order. Ids of equal length such as 1001 and 1006 sort numerically, but "999"
            // would sort after "1000".
            return string.Join(",", dt.Rows.Cast<DataRow>().Select(r => r[col].ToString()).OrderBy(s => s));
        }

        /// <summary>Opens a search tab from the tab menu, sets its kind and term, and presses POST/RELOAD.</summary>
        static SearchTab Search(MainForm form, int kind, string term, string list = null, bool wait = true)
        {
            SearchTab st = Ui.Run(() =>
            {
                Ui.Call(form, "AddTabToolStripMenuItem_Click", null, EventArgs.Empty);
                SearchTab t = (SearchTab)Ui.Get<TabControl>(form, "tabControl4").SelectedTab;
                t.comboBox2.SelectedIndex = kind;
                t.textBox3.Text = term;
                if (list != null)
                {
                    // choosing the kind loaded the lists
                    t.listDrop.SelectedItem = list;
                }
                Ui.Call(form, "button1_Click", Ui.Get(form, "button1"), EventArgs.Empty);
                return t;
            });
            // Kind 10 is not waited for. In the first test it lists the muted user "zed" from the
            // settings by ScreenName, so the tab has no request to wait for.
            if (wait && kind != 10) Ui.Wait(() => st.lastSearchType != -1 && Ui.Get<Hashtable>(form, "tokenDic").Count == 0);
            return st;
        }

        [Fact]
        public void SearchTabsShowEveryKindAndRefuseMissingTerms()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                MainForm form = Start(s => s.muteUserList = new[] { new muteInfo { userName = "zed", lastStatus = "hi", muteDate = DateTime.Now } });
                // no lists loaded yet, as at a fresh start: the first choice of the list kind (here
                // coming from the kind above it) loads them and makes the drop-down usable
                MainForm.listLoaded = false;
                Ui.Run(() =>
                {
                    Ui.Call(form, "AddTabToolStripMenuItem_Click", null, EventArgs.Empty);
                    SearchTab t = (SearchTab)Ui.Get<TabControl>(form, "tabControl4").SelectedTab;
                    t.comboBox2.SelectedIndex = 10;
                    t.comboBox2.SelectedIndex = 11;
                    Assert.True(t.listDrop.Enabled && t.autoReload.Enabled);
                    Assert.Contains("@alice/friends", t.listDrop.Items.Cast<string>());
                });
                // The block is made before any search tab opens, so every expected value below is
                // the result after alice has blocked dave.
                Service.Post(Service.AliceToken, Service.AliceSecret, "https://api.twitter.com/1.1/blocks/create.json", "screen_name=dave");
                // The array is indexed by kind. Kinds 5 and 6 are never searched, so their entries
                // are null. For example, kind 0 with the term "bob" must show ids 1001,1003,1006
                // under the tab title "@bob". Kind 10 is compared by ScreenName, so it must show
                // "zed".
                string[] expected = { "1001,1003,1006", "1002,1003,1006", "102,103", "102,103", "1001,1005", null, null, "701,703", "702", "104", "zed", "1001,1003,1004,1006" };
                foreach (int kind in new[] { 0, 1, 2, 3, 4, 7, 8, 9, 10, 11 })
                {
                    SearchTab st = Search(form, kind, kind == 0 ? "bob" : "books", kind == 11 ? "@alice/friends" : null);
                    Ui.Run(() =>
                    {
                        Assert.Same(st.tabTimeLine, st.dataGridView3.DataSource);
                        Assert.Equal(expected[kind], Ids(st.tabTimeLine, kind == 10 ? "ScreenName" : "Id"));
                        // The tab title is "@" plus the user for kind 0, the term for kind 1, and
                        // the list name for kind 11. Any other kind must take the text of the kind
                        // box.
                        if (kind != 10) Assert.Equal(kind == 0 ? "@bob" : kind == 1 ? "books" : kind == 11 ? "@alice/friends" : st.comboBox2.Text, st.Text);
                    });
                }

                lock (Ui.Messages) Ui.Messages.Clear();
                // Three refusals are expected in this order. A term of only a space must be
                // refused with "please enter a search condition". A list search with no list
                // chosen must be refused with "please choose a list name". Typing "friends" into
                // the drop-down instead of choosing the item "@alice/friends" must give the second
                // message again.
                Search(form, 1, " ", null, false);
                SearchTab noList = Search(form, 11, "", null, false);
                Ui.Run(() => noList.listDrop.Text = "friends");
                Ui.Run(() => Ui.Call(form, "button1_Click", Ui.Get(form, "button1"), EventArgs.Empty));
                Assert.Equal(new[] { "検索条件を入力してください", "リスト名を選択してください", "リスト名を選択してください" }, Ui.Messages.ToArray());
                Ui.Close(form);
            }
        }

        [Fact]
        public void SearchTabsReadMoreAndReloadThemselves()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                // With tlCount at 2 each tab loads only its two newest statuses. That leaves 1001
                // for read more to bring in.
                MainForm form = Start(s => { s.tlCount = 2; s.chgTcoMode = false; });
                SearchTab user = Search(form, 0, "bob"), list = Search(form, 11, "", "@alice/friends");
                Assert.Equal("1003,1006", Ui.Run(() => Ids(user.tabTimeLine)));
                Assert.Equal("1004,1006", Ui.Run(() => Ids(list.tabTimeLine)));
                foreach (SearchTab st in new[] { user, list })
                {
                    // read more, as the row menu does on a search tab
                    Ui.Run(() =>
                    {
                        Ui.Get<TabControl>(form, "tabControl4").SelectedTab = st;
                        Ui.Set(form, "tmpLine", st.dataGridView3);
                        Ui.Call(form, "mimore_Click", null, EventArgs.Empty);
                    });
                    // (the next request waits for this one: a tab's key can equal its neighbour's, and equal keys are dropped)
                    Ui.Wait(() => st.tabTimeLine.Select("Id=1001").Length == 1 && Ui.Get<Hashtable>(form, "tokenDic").Count == 0);
                }
                Assert.Equal("1001,1003,1004,1006", Ui.Run(() => Ids(list.tabTimeLine)));

                // auto reload brings each tab its own new statuses, while another tab is the current one
                SearchTab keyword = Search(form, 1, "books");
                string bobNew = (string)Newtonsoft.Json.Linq.JObject.Parse(Post(Service.BobToken, Service.BobSecret, "bob new"))["id_str"];
                Post(Service.AliceToken, Service.AliceSecret, "alice new");
                foreach (SearchTab st in new[] { user, list })
                {
                    // tm_Tick is called directly instead of waiting for the timer. The keyword tab
                    // is never ticked, and alice's status must not reach bob's user tab.
                    Ui.Run(() => Ui.Call(st, "tm_Tick", null, EventArgs.Empty));
                    Ui.Wait(() => st.tabTimeLine.Select("Id=" + bobNew).Length == 1 && Ui.Get<Hashtable>(form, "tokenDic").Count == 0);
                }
                string bobAgain = (string)Newtonsoft.Json.Linq.JObject.Parse(Post(Service.BobToken, Service.BobSecret, "bob again"))["id_str"];
                Ui.Run(() => Ui.Call(user, "tm_Tick", null, EventArgs.Empty));
                Ui.Wait(() => user.tabTimeLine.Select("Id=" + bobAgain).Length == 1);
                Ui.Run(() =>
                {
                    Assert.Empty(user.tabTimeLine.Select("ScreenName='alice' AND Status LIKE 'alice new*'"));
                    // The keyword tab must still hold only its first result, 1003 and 1006.
                    // Neither new post contains "books", and this tab was never reloaded.
                    Assert.Equal("1003,1006", Ids(keyword.tabTimeLine));
                });
                Ui.Close(form);
            }
        }

        [Fact]
        public void SearchTabsAreSavedClosedAndUnloaded()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                MainForm form = Start();
                TabControl tabs = Ui.Get<TabControl>(form, "tabControl4");
                int fixedTabs = Ui.Run(() => tabs.TabCount);
                SearchTab saved = Search(form, 1, "books"), other = Search(form, 0, "bob");
                Ui.Run(() =>
                {
                    tabs.SelectedTab = saved;
                    Ui.Call(form, "TabSaveToolStripMenuItem_Click", null, EventArgs.Empty);
                    Assert.True(Ui.Get<ToolStripMenuItem>(form, "TabSaveToolStripMenuItem").Checked);
                    Ui.Call(form, "AddTabToolStripMenuItem_Click", null, EventArgs.Empty);
                    Ui.Call(form, "CloseTabToolStripMenuItem_Click", null, EventArgs.Empty);
                    // The tab added and then closed at once does not count. That leaves the fixed
                    // tabs plus the saved and the other search tab.
                    Assert.Equal(fixedTabs + 2, tabs.TabCount);
                    Ui.Call(form, "AddTabToolStripMenuItem_Click", null, EventArgs.Empty);
                    // unload, keeping the saved tab
                    Ui.Answer = DialogResult.No;
                    Ui.Call(form, "UnLoadTabToolStripMenuItem_Click", null, EventArgs.Empty);
                    Ui.Answer = DialogResult.OK;
                    Assert.Equal(fixedTabs + 1, tabs.TabCount);
                    Assert.Same(saved, tabs.TabPages[fixedTabs]);
                });
                Ui.Close(form);
                // Closing the window writes the settings. The saved tab is kept with its term
                // "books" and kind 1.
                TabInfo[] saves = Service.Read().SavedTabInfo;
                Assert.Equal("books", saves.Single().lastSearchTarm);
                Assert.Equal(1, saves.Single().lastSearchIndex);

                // at the next start the saved tab is back; unloading it too drops it from the settings
                form = Start(s => s.SavedTabInfo = saves);
                tabs = Ui.Get<TabControl>(form, "tabControl4");
                Ui.Run(() =>
                {
                    Assert.Equal("books", ((SearchTab)tabs.TabPages[fixedTabs]).textBox3.Text);
                    // Answering Yes must unload the saved tab as well. After the window closes,
                    // the settings hold no saved tabs.
                    Ui.Answer = DialogResult.Yes;
                    Ui.Call(form, "UnLoadTabToolStripMenuItem_Click", null, EventArgs.Empty);
                    Ui.Answer = DialogResult.OK;
                    Assert.Equal(fixedTabs, tabs.TabCount);
                });
                Ui.Close(form);
                Assert.Empty(Service.Read().SavedTabInfo);
            }
        }

        [Fact]
        public void StatusLogAndIconCacheAreWritten()
        {
            string dir = Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                MainForm form = Start(s => s.logWrite = true);
                Post(Service.BobToken, Service.BobSecret, "こんにちは @alice");
                // The log is named after the signed-in user and today's date. It is read as Shift
                // JIS, with the sender and text separated by a tab.
                string log = Path.Combine(dir, "log", "alice_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
                Ui.Wait(() => File.Exists(log) && File.ReadAllText(log, Encoding.GetEncoding("sjis")).Contains("bob\tこんにちは @alice"));
                Ui.Wait(() => File.Exists(Path.Combine(dir, "icon", "bob_bob_mini.png")));
                // a lookup, not an enumeration: image loads still add to the table on other threads
                Assert.True(Ui.Get<Hashtable>(form, "imageCash").ContainsKey(server.Url(Server.Api) + "profile_images/bob_mini.png"));
                Ui.Close(form);
            }
        }

        /// <summary>
        /// The font and text of each Name and Status cell that a paint of the grid draws, the text
        /// as Mono draws it: an '&' is taken as a mnemonic prefix, and only the character after it shows.
        /// </summary>
        static List<string[]> Painted(C1FlexGrid grid)
        {
            List<string[]> cells = new List<string[]>();
            DataGridViewCellPaintingEventHandler paint = (s, e) =>
            {
                string column = e.ColumnIndex >= 0 ? grid.Columns[e.ColumnIndex].Name : null;
                if (e.RowIndex >= 0 && (column == "Name" || column == "Status"))
                    cells.Add(new[] { e.CellStyle.Font.Name + e.CellStyle.Font.Size, Regex.Replace(Convert.ToString(e.FormattedValue), "&(.?)", "$1") });
            };
            grid.CellPainting += paint;
            using (Bitmap bmp = new Bitmap(grid.Width, grid.Height))
                grid.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
            grid.CellPainting -= paint;
            // At least one Name or Status cell must have been painted. Otherwise the font checks
            // built on this list would pass without checking anything.
            Assert.NotEmpty(cells);
            return cells;
        }

        [Fact]
        public void GridCellsShowTheTextAsItIsAndTheChosenFont()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                MainForm form = Start();
                TabControl tabs = Ui.Get<TabControl>(form, "tabControl4");
                SearchTab st = Search(form, 1, "books");
                // a status with '&' reaches Home, Mentions and the stream search
                Ui.Run(() =>
                {
                    tabs.SelectedTab = Ui.Get<TabPage>(form, "tabPage5");
                    Ui.Get<TextBox>(form, "textBox3").Text = "Jerry";
                    // The stream search for "Jerry" opens the filter stream. The post is made only
                    // once the stream is connected, or the status would never reach that grid.
                    Ui.Call(form, "button7_Click", null, EventArgs.Empty);
                });
                Ui.Wait(() => Ui.Get<oAuthLib.oAuthTStream>(form, "otw_s").Connectiong);
                const string text = "@alice Tom & Jerry, salt && pepper";
                Post(Service.BobToken, Service.BobSecret, text);
                string[] grids = { "dataGridView1", "dataGridView2", "c1FlexGrid1" };
                Func<string, C1FlexGrid> grid = name => Ui.Get<C1FlexGrid>(form, name);
                // (and the grid has its row)
                Ui.Wait(() => grids.All(g => ((DataTable)grid(g).DataSource).Select("StatusOrigin='" + text + "'").Length == 1
                    && ((DataGridView)grid(g)).Rows.Count == ((DataTable)grid(g).DataSource).Rows.Count));
                Ui.Run(() =>
                {
                    foreach (string g in grids)
                        Assert.Contains(Painted(grid(g)), cell => cell[1].StartsWith(text));

                    Setting setting = Ui.Get<Setting>(form, "settingData");
                    string family = setting.fontFamily;
                    float size = setting.fontSize;
                    Font before = grid("dataGridView1").Font;
                    foreach (string chosen in new[] { "IPAGothic", family })
                    {
                        tabs.SelectedTab = Ui.Get<TabPage>(form, "tabPage3");
                        // Ticking the font box must enable the button that opens the font dialog.
                        // The setting is then changed directly, as the dialog would do.
                        Ui.Get<CheckBox>(form, "fontChangeCheck").Checked = true;
                        Assert.True(Ui.Get<Button>(form, "fontSetButton").Enabled);
                        // as the font dialog does on OK
                        setting.fontFamily = chosen;
                        setting.fontSize = chosen == family ? size : 12f;
                        // Changing to tabPage1 is the step that must apply the font. Each grid,
                        // the search tab's grid and the form itself must then use the chosen
                        // family and size, e.g. "IPAGothic" at 12.
                        tabs.SelectedTab = Ui.Get<TabPage>(form, "tabPage1");
                        Font expected = new Font(chosen, setting.fontSize);
                        foreach (C1FlexGrid painted in grids.Select(grid).Concat(new[] { st.dataGridView3 }))
                            Assert.All(Painted(painted), cell => Assert.Equal(expected.Name + expected.Size, cell[0]));
                        Assert.Equal(expected.Name, form.Font.Name);
                    }
                    tabs.SelectedTab = Ui.Get<TabPage>(form, "tabPage3");
                    Ui.Get<CheckBox>(form, "fontChangeCheck").Checked = false;
                    tabs.SelectedTab = Ui.Get<TabPage>(form, "tabPage1");
                    // With the box cleared, the grids must return to the very Font object they had
                    // at first, not to an equal copy.
                    Assert.Same(before, grid("dataGridView1").Font);
                    Assert.Same(before, grid("c1FlexGrid1").Font);
                });
                Ui.Close(form);

                // a chosen font kept in the settings reaches the cells at the next start
                form = Start(s => { s.FontChange = true; s.fontFamily = "IPAGothic"; s.fontSize = 12f; });
                Ui.Run(() =>
                {
                    foreach (string g in grids.Take(2))
                        Assert.All(Painted(grid(g)), cell => Assert.Equal("IPAGothic12", cell[0]));
                });
                Ui.Close(form);
            }
        }

        static void Key(MainForm form, Keys keys)
        {
            Ui.Call(form, "Form1_KeyDown", form, new KeyEventArgs(keys));
        }

        [Fact]
        public void ShortUrlsAreMadeWithCtrlTAndExpandedOnRefresh()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                MainForm form = Start(s => { s.chgTcoMode = false; s.chgShortUrlMode = true; });
                const string longUrl = "http://example.com/a/rather/long/address/to/shorten";
                string shortUrl = server.Url(Server.ShortUrl) + "s/1";
                Ui.Run(() =>
                {
                    TextBox box = Ui.Get<TextBox>(form, "textBox1");
                    box.Text = "see " + longUrl + " now";
                    Key(form, Keys.Control | Keys.T);
                    Assert.Equal("see " + shortUrl + " now", box.Text);
                    Assert.Equal(longUrl, server.GetShortUrls().Single());
                    Ui.Call(form, "button1_Click", Ui.Get(form, "button1"), EventArgs.Empty);
                });
                // the post comes back on the stream, and the refresh puts the real address in
                Ui.Wait(() => Ui.Get<DataTable>(form, "timelineDt").Select("Status LIKE 'see " + longUrl + " now*'").Length == 1);
                Ui.Close(form);
            }
        }

        [Fact]
        public void VersionCheckAndRateLimitAnswer()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                MainForm form = Start();
                lock (Ui.Messages) Ui.Messages.Clear();
                Ui.Run(() =>
                {
                    Ui.Call(form, "button5_Click", null, EventArgs.Empty);
                    Ui.Call(form, "button6_Click", null, EventArgs.Empty);
                    // the stand-in's newest version is the running one (1.0.0.0), then a newer one
                    Ui.Get<State>(server, "state").LatestVersion = "1.2.0.0";
                    Ui.Call(form, "button5_Click", null, EventArgs.Empty);
                    // Pointing the version host at port 1, where nothing listens, makes the last
                    // check fail. The expected last message is "could not be retrieved".
                    lock (oAuthLib.ServiceUrl.Map) oAuthLib.ServiceUrl.Map["http://labo.example/"] = "http://127.0.0.1:1/";
                    Ui.Call(form, "button5_Click", null, EventArgs.Empty);
                });
                Assert.Equal(new[] { "最新バージョン(Ver.1.0.0.0)です。", "現在サポートされていません", "新しいバージョン(Ver.1.2.0.0)があります。", "取得に失敗しました。" },
                    Ui.Messages.ToArray());
                Ui.Close(form);
            }
        }

        [Fact]
        public void TrayShowsNewArrivalsAndItsMenuShowsAndEnds()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                MainForm form = Start();
                NotifyIcon tray = Ui.Get<NotifyIcon>(form, "notifyIcon1");
                // Without a window manager the window is never minimised (WindowState stays Normal), so
                // Form1_ClientSizeChanged is checked by hand; here the window is put in the tray as it does.
                Ui.Run(() =>
                {
                    Assert.True(Ui.Get<CheckBox>(form, "inTasnkTray").Checked);
                    form.Hide();
                    tray.Visible = true;
                });
                Post(Service.BobToken, Service.BobSecret, "@alice are you there?");
                // A mention that arrives while the window is hidden must change the tray icon to
                // the form's updIcon.
                Ui.Wait(() => tray.Icon == Ui.Get(form, "updIcon"));
                Ui.Run(() =>
                {
                    Ui.Call(form, "ViewToolStripMenuItem_Click", null, EventArgs.Empty);
                    Assert.True(form.Visible);
                    Assert.False(tray.Visible);
                    Ui.Call(form, "EndToolStripMenuItem_Click", null, EventArgs.Empty);
                    Assert.True(form.IsDisposed);
                });
                // Ending from the tray menu must dispose the form and write Setting.xml in the
                // work directory.
                Assert.True(File.Exists("Setting.xml"));
                Ui.Close(form);
            }
        }

        [Fact]
        public void KeyboardShortcutsAndTheDeletedView()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                StringWriter requests = new StringWriter();
                MainForm form = Start(s => s.constHushTag = "#tag");
                // The log is switched after Start, so the checks below see only requests made from
                // here on.
                server.Log = requests;
                TabControl tabs = Ui.Get<TabControl>(form, "tabControl4");
                TextBox box = Ui.Get<TextBox>(form, "textBox1");
                Setting setting = Ui.Get<Setting>(form, "settingData");
                Func<string, int> posted = text => server.GetStatuses().Count(st => st.Text == text);
                Ui.Run(() =>
                {
                    for (int i = 0; i < 5; i++)
                    {
                        // Keys.D1 + i gives Ctrl+1 through Ctrl+5. These must select tabs 0 to 4.
                        Key(form, Keys.Control | (Keys.D1 + i));
                        Assert.Equal(i, tabs.SelectedIndex);
                    }
                    tabs.SelectedIndex = 0;
                    // Ctrl+H adds the footer, Ctrl+S posts
                    box.Text = "first ";
                    Key(form, Keys.Control | Keys.H);
                    Assert.Equal("first #tag", box.Text);
                    Key(form, Keys.Control | Keys.S);
                    Assert.Equal("", box.Text);
                    // over 140 characters asks first
                    box.Text = new string('x', 141);
                    Ui.Answer = DialogResult.Cancel;
                    lock (Ui.Messages) Ui.Messages.Clear();
                    // Answering Cancel to the over-length question must post nothing and keep all
                    // 141 characters in the box.
                    Key(form, Keys.Control | Keys.S);
                    Ui.Answer = DialogResult.OK;
                    Assert.Equal("メッセージが140文字を超過しています。送信しますか？", Ui.Messages.Single());
                    Assert.Equal(141, box.Text.Length);
                    // Alt+Enter posts; Enter does not, unless PostEnter is set
                    box.Text = "second";
                    Key(form, Keys.Return);
                    Key(form, Keys.Alt | Keys.Return);
                    Assert.Equal("", box.Text);
                    setting.PostEnter = true;
                    box.Text = "third";
                    box.SelectionStart = 5;
                    // With PostEnter set, Alt+Enter must insert a line break at the caret and
                    // leave the caret after it, so the typed "line" follows the break. Plain Enter
                    // then posts.
                    Key(form, Keys.Alt | Keys.Return);
                    // typing goes on after the line break
                    box.SelectedText = "line";
                    Assert.Equal("third\r\nline", box.Text);
                    Key(form, Keys.Return);
                    box.Text = "fourth";
                    Key(form, Keys.Alt | Keys.Down);
                    Assert.Equal("", box.Text);
                    // Ctrl+A selects the whole post box when it has the focus
                    box.Text = "all of it";
                    box.Focus();
                    box.Select(0, 0);
                    Key(form, Keys.Control | Keys.A);
                    Assert.Equal(9, box.SelectionLength);
                });
                // The counts match the five texts in order: each must be posted once, except the
                // cancelled 141-character text, which must not be posted.
                Assert.Equal(new[] { 1, 0, 1, 1, 1 }, new[] { "first #tag", new string('x', 141), "second", "third\r\nline", "fourth" }.Select(posted));

                // Ctrl+D reloads home, Ctrl+Q reconnects the user stream, Ctrl+R reloads a search tab
                SearchTab st2 = Search(form, 1, "books");
                Post(Service.BobToken, Service.BobSecret, "more books");
                Ui.Run(() =>
                {
                    Key(form, Keys.Control | Keys.R);
                    tabs.SelectedIndex = 0;
                    Key(form, Keys.Control | Keys.D);
                });
                // Ctrl+R on the search tab must bring in the new "more books" status. Ctrl+D on
                // tab 0 must ask the server for home_timeline.
                Ui.Wait(() => st2.tabTimeLine.Select("StatusOrigin='more books'").Length == 1 && requests.ToString().Contains("home_timeline"));
                Ui.Run(() => Key(form, Keys.Control | Keys.Q));
                Ui.Wait(() => requests.ToString().Contains("user.json") && Ui.Get<oAuthLib.oAuthTwitter>(form, "otw").Connecting);

                // Ctrl+Delete opens the deleted statuses, filled by the stream's delete notices
                SearchTab deleted = Ui.Run(() =>
                {
                    Key(form, Keys.Control | Keys.Delete);
                    return (SearchTab)tabs.SelectedTab;
                });
                Assert.Equal("Deleted", Ui.Run(() => deleted.Text));
                string id = (string)Newtonsoft.Json.Linq.JObject.Parse(Post(Service.BobToken, Service.BobSecret, "soon gone"))["id_str"];
                Ui.Wait(() => Ui.Get<DataTable>(form, "timelineDt").Select("Id=" + id).Length == 1);
                Service.Post(Service.BobToken, Service.BobSecret, "https://api.twitter.com/1.1/statuses/destroy/" + id + ".json", "");
                // The destroy request makes the stream send a delete notice. The Deleted tab must
                // then hold a second row with the removed text.
                Ui.Wait(() => deleted.dataGridView3.Rows.Count == 2 && (string)deleted.dataGridView3.Rows[1]["StatusOrigin"] == "soon gone");
                Ui.Close(form);
            }
        }
    }
}
