using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using TwitterServer;
using Xunit;

namespace NorsaTec.Tests
{
    /// <summary>
    /// The menu that a right click on a row of a grid opens, and its jobs, on the service stand-in.
    /// Alice's home timeline holds 1007, 1006 (bob's retweet of her 1002), 1004, 1003, 1002, 1001.
    /// </summary>
    public class RowMenuTests
    {
        [Fact]
        public void ReplyReplyToAllAndQuotesFillThePostBox()
        {
            // A null setting makes Run use alice's default setting.
            Run(null, (server, form, home) => Ui.Run(() =>
            {
                TextBox box = Ui.Get<TextBox>(form, "textBox1");
                Click(Menu(form, home, 1003), "返信");
                Assert.Equal("@bob ", box.Text);
                Assert.Equal("1003", Ui.Get<string>(form, "replyId"));
                Click(Menu(form, home, 1007), "全員に返信");
                Assert.Equal("@bob @carol @bob ", box.Text);
                Assert.Equal("1007", Ui.Get<string>(form, "replyId"));
                Click(Menu(form, home, 1001), "引用");
                // Quoting copies the author and text in the form "RT @user:text". The official
                // quote puts the status address in the box instead.
                Assert.Equal("RT @bob:Good morning! Building a shed today #diy", box.Text);
                Click(Menu(form, home, 1001), "引用（公式）");
                Assert.Equal("http://twitter.com/bob/status/1001", box.Text);
            }));
        }

        [Fact]
        public void OfficialRetweetAndDeletingOwnStatus()
        {
            Run(null, (server, form, home) =>
            {
                Ui.Run(() =>
                {
                    Click(Menu(form, home, 1001), "公式リツイート");
                    // The retweet comes in on the stream while the delete's confirm box is open.
                    Click(Menu(form, home, 1007), "削除");
                    // Row gives 0 when the id is gone, so deleting 1007 has removed its row.
                    Assert.Equal(0, Row(home, 1007));
                });
                // Index 0 of the server's list is taken to be the newest status, which here is
                // alice's retweet.
                Status retweet = server.GetStatuses()[0];
                Assert.Equal(1001, retweet.RetweetOf.Id);
                Assert.Equal("alice", retweet.User.ScreenName);
                Assert.DoesNotContain(server.GetStatuses(), s => s.Id == 1007);
                // The retweet reaches the home grid only through the stream, so the test waits for
                // its row.
                Ui.Wait(() => Row(home, retweet.Id) > 0);
            });
        }

        [Fact]
        public void FavouriteAndUnfavourite()
        {
            Run(null, (server, form, home) => Ui.Run(() =>
            {
                Click(Menu(form, home, 1003), "お気に入り");
                Assert.Contains(1003L, server.FindUser("alice").Favorites);
                Click(Menu(form, home, 1003), "お気に入り解除");
                Assert.DoesNotContain(1003L, server.FindUser("alice").Favorites);
            }));
        }

        [Fact]
        public void UnfollowAndFollowAfterTheFriendshipCheck()
        {
            Run(null, (server, form, home) => Ui.Run(() =>
            {
                // The follow item's text is set only after the friendship check, which is why
                // Click waits for it. Alice follows bob at the start, so unfollowing comes first.
                Click(Menu(form, home, 1001), "フォロー解除する*");
                Assert.False(server.Follows("alice", "bob"));
                Click(Menu(form, home, 1001), "フォローする*");
                Assert.True(server.Follows("alice", "bob"));
            }));
        }

        [Fact]
        public void BlockFromTheTimelineAndUnblockFromTheBlockList()
        {
            Run(null, (server, form, home) =>
            {
                C1FlexGrid blocks = Ui.Run(() =>
                {
                    Click(Menu(form, home, 1001), "ブロックする");
                    // Row 1001 is bob's, so 102 is bob's user id.
                    Assert.Contains(102L, server.FindUser("alice").Blocking);
                    Ui.Call(form, "AddTabToolStripMenuItem_Click", null, EventArgs.Empty);
                    ((SearchTab)Tabs(form).SelectedTab).comboBox2.SelectedIndex = 9;
                    Ui.Call(form, "button1_Click", null, EventArgs.Empty);
                    return Opened(form);
                });
                Ui.Wait(() => Row(blocks, 102) > 0);
                Ui.Run(() => Click(Menu(form, blocks, 102), "ブロック解除"));
                Assert.Empty(server.FindUser("alice").Blocking);
            });
        }

        [Fact]
        public void MuteAndUnmute()
        {
            Run(null, (server, form, home) => Ui.Run(() =>
            {
                Setting setting = Ui.Get<Setting>(form, "settingData");
                Click(Menu(form, home, 1001), "ミュートする");
                Assert.Equal(0, Row(home, 1001));
                // Muting bob adds exactly one entry to the mute list, under his user name.
                Assert.Equal("bob", setting.muteUserList.Single().userName);
                Click(Menu(form, home, 1003), "ミュート解除");
                Assert.Empty(setting.muteUserList);
            }));
        }

        [Fact]
        public void CopyPutsTheStatusAndItsAddressOnTheClipboard()
        {
            Run(null, (server, form, home) => Ui.Run(() =>
            {
                Click(Menu(form, home, 1001), "コピー");
                // The copied text is "@user:text", a CRLF line break, and then the status address.
                Assert.Equal("@bob:Good morning! Building a shed today #diy\r\nhttp://twitter.com/bob/status/1001", Clipboard.GetText());
            }));
        }

        [Fact]
        public void UserStatusAndUrlOpenInTheSetBrowser()
        {
            Run(null, (server, form, home) =>
            {
                string opened = Path.GetFullPath("opened.txt");
                File.WriteAllText("browser.sh", "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
                System.Diagnostics.Process.Start("chmod", "+x browser.sh").WaitForExit();
                Ui.Run(() =>
                {
                    Ui.Get<Setting>(form, "settingData").openBrowser = Path.GetFullPath("browser.sh");
                    Click(Menu(form, home, 1001), "Userページ");
                    // Waiting after each open keeps the three lines in click order for the final
                    // comparison.
                    Ui.Wait(() => File.Exists(opened));
                    Click(Menu(form, home, 1001), "ブラウザで開く");
                    Ui.Wait(() => File.ReadAllLines(opened).Length == 2);
                    Click(Menu(form, home, 1002), "http://example.com/rabbit");
                });
                Ui.Wait(() => File.ReadAllLines(opened).Length == 3);
                Assert.Equal(new[] { "http://twitter.com/bob", "https://twitter.com/bob/status/1001", "http://example.com/rabbit" }, File.ReadAllLines(opened));
            });
        }

        [Fact]
        public void UserAndTagItemsOpenSearchTabs()
        {
            Run(null, (server, form, home) =>
            {
                C1FlexGrid user = Ui.Run(() => { Click(Menu(form, home, 1003), "@bob"); return Opened(form); });
                // The @bob tab holds bob's 1001 and 1003 but not alice's 1002. The #books tab
                // holds only the statuses that carry that tag.
                Ui.Wait(() => Row(user, 1001) > 0 && Row(user, 1003) > 0);
                Assert.Equal(0, Row(user, 1002));
                C1FlexGrid tag = Ui.Run(() => { Click(Menu(form, home, 1003), "#books"); return Opened(form); });
                Ui.Wait(() => Row(tag, 1002) > 0 && Row(tag, 1003) > 0);
                Assert.Equal(0, Row(tag, 1001));
                // The first five tabs were there before, and the two opened tabs follow them,
                // named after the items that opened them.
                Assert.Equal(new[] { "@bob", "#books" }, Ui.Run(() => Tabs(form).TabPages.Cast<TabPage>().Skip(5).Select(t => t.Text).ToArray()));
            });
        }

        [Fact]
        public void ColourTheRowAndBack()
        {
            Run(null, (server, form, home) => Ui.Run(() =>
            {
                Click(Menu(form, home, 1001), "行に色を付ける");
                // Colouring gives the row the grid's shared RowColor style object, and resetting
                // clears the row's style to null.
                Assert.Same(home.Styles["RowColor"], home.Rows[Row(home, 1001)].Style);
                Click(Menu(form, home, 1001), "色を戻す");
                Assert.Null(home.Rows[Row(home, 1001)].Style);
            }));
        }

        [Fact]
        public void ExpandTheShortUrlsOfTheStatus()
        {
            Setting setting = Service.AliceSetting();
            // With chgTcoMode off, the status keeps the short links as posted, which the first
            // StartsWith check relies on.
            setting.chgTcoMode = false;
            Run(setting, (server, form, home) =>
            {
                // three links: a host allows two connections, so each answer must be closed
                string[] longUrls = { "http://example.com/a/long/way/to/the/shed", "http://example.com/a/long/way/to/the/barn", "http://example.com/a/long/way/to/the/pond" };
                string[] shortUrls = longUrls.Select(u => new System.Net.WebClient().UploadString(server.Url(Server.ShortUrl) + "x/getsurl.php", "url=" + u)).ToArray();
                Service.Post(Service.BobToken, Service.BobSecret, "https://api.twitter.com/1.1/statuses/update.json",
                    "status=" + Uri.EscapeDataString("shed plans " + string.Join(" ", shortUrls)));
                long id = server.GetStatuses()[0].Id;
                Ui.Wait(() => Row(home, id) > 0);
                Ui.Run(() =>
                {
                    Assert.StartsWith("shed plans " + shortUrls[0], home.Rows[Row(home, id)]["Status"].ToString());
                    Click(Menu(form, home, id), "URLを展開する");
                    // After expansion, all three short links in the status text are replaced by
                    // their long addresses, in order.
                    Assert.StartsWith("shed plans " + string.Join(" ", longUrls), home.Rows[Row(home, id)]["Status"].ToString());
                });
            });
        }

        [Fact]
        public void ReplyChainOpensATabWithTheStatusesAnswered()
        {
            Run(null, (server, form, home) => Ui.Run(() =>
            {
                Click(Menu(form, home, 1003), "リプライ参照");
                SearchTab tab = (SearchTab)Tabs(form).SelectedTab;
                Assert.Equal("Reply", tab.Text);
                // The Reply tab lists the clicked status 1003 first and then 1002, the status it
                // answers.
                Assert.Equal(new[] { "1003", "1002" }, tab.tabTimeLine.Rows.Cast<DataRow>().Select(r => r["Id"].ToString()));
            }));
        }

        [Fact]
        public void ReadMoreOpensATabWithTheOlderStatuses()
        {
            Setting setting = Service.AliceSetting();
            // With tlCount at 3, home holds only 1007, 1006 and 1004, so reading more from 1004
            // has to fetch 1001 to 1003.
            setting.tlCount = 3;
            Run(setting, (server, form, home) =>
            {
                C1FlexGrid more = Ui.Run(() => { Click(Menu(form, home, 1004), "もっと読む"); return Opened(form); });
                Ui.Wait(() => Row(more, 1001) > 0 && Row(more, 1002) > 0 && Row(more, 1003) > 0);
                Assert.Equal(0, Row(more, 1004));
            });
        }

        /// <summary>Alice's window on the stand-in with her home timeline loaded.</summary>
        static void Run(Setting setting, Action<Server, MainForm, C1FlexGrid> jobs)
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                // Assigning back to setting lets the wait below read tlCount from the setting
                // actually written.
                setting = setting ?? Service.AliceSetting();
                Service.Write(setting);
                MainForm form = Ui.Start();
                C1FlexGrid home = Ui.Run(() => Ui.Get<C1FlexGrid>(form, "dataGridView1"));
                // The start-up loads end first: one holding accessFlg would stall the reply chain's icons.
                Ui.Wait(() => home.Rows.Count > Math.Min(6, setting.tlCount) && Ui.Get<Hashtable>(form, "tokenDic").Count == 0);
                // The finally block closes the window even when a job's assert throws.
                try
                {
                    jobs(server, form, home);
                }
                finally
                {
                    Ui.Close(form);
                }
            }
        }

        static TabControl Tabs(MainForm form)
        {
            return Ui.Get<TabControl>(form, "tabControl4");
        }

        static C1FlexGrid Opened(MainForm form)
        {
            return ((SearchTab)Tabs(form).SelectedTab).dataGridView3;
        }

        static int Row(C1FlexGrid grid, long id)
        {
            // Rows 1 to Count-1 are scanned, skipping the header at row 0, and Id is compared as
            // text. FirstOrDefault gives 0 when no row matches, which the tests use to mean the
            // status is absent.
            return Ui.Run(() => Enumerable.Range(1, grid.Rows.Count - 1).FirstOrDefault(r => grid.Rows[r]["Id"].ToString() == id.ToString()));
        }

        /// <summary>Right-clicks the row with the id where the mouse would, and gives the menu that opens.</summary>
        static ContextMenuStrip Menu(MainForm form, C1FlexGrid grid, long id)
        {
            int row = Row(grid, id);
            // Both this call and the rectangle lookup take row - 1, while Row counts the header.
            grid.FirstDisplayedScrollingRowIndex = row - 1;
            Rectangle r = grid.GetRowDisplayRectangle(row - 1, false);
            // The click lands 5 pixels inside the row's left edge, at half its height, and goes
            // straight to the form's handler as a right button event.
            Ui.Call(form, "dataGridView1_MouseUp", grid, new MouseEventArgs(MouseButtons.Right, 1, r.X + 5, r.Y + r.Height / 2, 0));
            // tmpId confirms that the handler picked the intended row.
            Assert.Equal(id.ToString(), Ui.Get<string>(form, "tmpId"));
            // The row menu is found as the owner of followItem.
            return (ContextMenuStrip)Ui.Get<ToolStripMenuItem>(form, "followItem").Owner;
        }

        /// <summary>Clicks the item, waiting for the friendship check to name the follow item.</summary>
        static void Click(ContextMenuStrip menu, string text)
        {
            // The item is polled for up to 10 seconds. DoEvents lets the friendship check's answer
            // update the menu while this thread waits.
            DateTime limit = DateTime.Now.AddSeconds(10);
            ToolStripItem item;
            while ((item = menu.Items.Cast<ToolStripItem>().FirstOrDefault(i => i.Text == text)) == null)
            {
                // On timeout, the failure message lists the items the menu does hold.
                Assert.True(DateTime.Now < limit, "no " + text + " in " + string.Join("|", menu.Items.Cast<ToolStripItem>().Select(i => i.Text)));
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            item.PerformClick();
            // Closing the menu leaves the next Menu call to open it afresh.
            menu.Close();
        }
    }
}
