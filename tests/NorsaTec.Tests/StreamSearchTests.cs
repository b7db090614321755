using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using TwitterServer;
using Xunit;

namespace NorsaTec.Tests
{
    /// <summary>
    /// The stream-search page: track words or follow a user, rows from the filter stream, pause, stop and clear.
    /// </summary>
    public class StreamSearchTests
    {
        /// <summary>Posts as dave, whom alice does not follow, so only the filter stream brings it.</summary>
        static void Dave(string text)
        {
            JobTests.Post("104-davetoken00000000000000000000000000000", "davesecret0000000000000000000000000000000", text);
        }

        static string[] Rows(MainForm form)
        {
            return Ui.Get<DataTable>(form, "timelineSc").Rows.Cast<DataRow>().Select(r => (string)r["StatusOrigin"]).ToArray();
        }

        /// <summary>Selects each page and toggles its pause from the tab menu.</summary>
        static void Pause(MainForm form, string[] pages)
        {
            foreach (string page in pages)
            {
                Ui.Get<TabControl>(form, "tabControl4").SelectedTab = Ui.Get<TabPage>(form, page);
                Ui.Call(form, "PauseToolStripMenuItem_Click", null, EventArgs.Empty);
            }
        }

        [Fact]
        public void TrackAndFollowShowNewStatusesUntilStopped()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                // (after the mentions load, which would clear the status bar)
                MainForm form = JobTests.Start(s => s.logMaxSC = 2);
                Ui.Wait(() => server.OpenStreams == 1);
                TextBox term = null;
                Ui.Run(() =>
                {
                    Ui.Get<TabControl>(form, "tabControl4").SelectedTab = Ui.Get<TabPage>(form, "tabPage5");
                    term = Ui.Get<TextBox>(form, "textBox3");
                    Ui.Get<ComboBox>(form, "comboBox2").SelectedIndex = 0;
                    lock (Ui.Messages) Ui.Messages.Clear();
                    Ui.Call(form, "button7_Click", null, EventArgs.Empty);
                    Assert.Contains("検索条件を入力してください", Ui.Messages);
                    term.Text = "kayak";
                    Ui.Call(form, "button7_Click", null, EventArgs.Empty);
                    Assert.False(term.Enabled);
                });
                Ui.Wait(() => Ui.Get<oAuthLib.oAuthTStream>(form, "otw_s").Connectiong);
                Dave("kayak one");
                Dave("no match here");
                Dave("Kayak two");
                Dave("kayak three");
                // logMaxSC keeps the newest two
                Ui.Wait(() => Rows(form).SequenceEqual(new[] { "Kayak two", "kayak three" }));

                // home, mentions and the stream search paused: a new row is held and counted, and merged on resume
                string[] pages = { "tabPage1", "tabPage2", "tabPage5" }, tables = { "timelineDt", "timelineMn", "timelineSc" };
                Ui.Run(() => Pause(form, pages));
                Dave("@alice kayak four");
                // the held count reaches the status bar just after the row reaches its copy table
                Ui.Wait(() => tables.All(t => Ui.Get<DataTable>(form, t + "Cpy").Rows.Count == 1)
                    && System.Text.RegularExpressions.Regex.IsMatch(Ui.Get<ToolStripStatusLabel>(form, "toolStripStatusLabel2").Text, "^(Home|Mentions|Search)表示保留件数\\(1\\)$"));
                Ui.Run(() =>
                {
                    Assert.All(tables, t => Assert.Empty(Ui.Get<DataTable>(form, t).Select("StatusOrigin='@alice kayak four'")));
                    Assert.Equal("StreamSearch(P)", Ui.Get<TabPage>(form, "tabPage5").Text);
                    Pause(form, pages);
                    Assert.All(tables, t => Assert.Single(Ui.Get<DataTable>(form, t).Select("StatusOrigin='@alice kayak four'")));
                    Assert.Equal("StreamSearch", Ui.Get<TabPage>(form, "tabPage5").Text);
                });

                // stop, then follow a user by name; the stopped stream's end must not stop the new one
                Ui.Run(() =>
                {
                    Ui.Call(form, "button8_Click", null, EventArgs.Empty);
                    Assert.True(term.Enabled);
                    Ui.Call(form, "button9_Click", null, EventArgs.Empty);
                    Assert.Empty(Rows(form));
                    Ui.Get<ComboBox>(form, "comboBox2").SelectedIndex = 1;
                    term.Text = "@dave";
                    Ui.Call(form, "button7_Click", null, EventArgs.Empty);
                });
                Ui.Wait(() => Ui.Get<oAuthLib.oAuthTStream>(form, "otw_s").Connectiong);
                Dave("anything from dave");
                Ui.Wait(() => Rows(form).Contains("anything from dave"));
                Assert.False(Ui.Run(() => term.Enabled));
                // the stream ends from the server's side: the page is ready for a new search
                server.Stop();
                Ui.Wait(() => term.Enabled && Ui.Get<Button>(form, "button7").Enabled);
                Ui.Close(form);
            }
        }
    }
}
