/*
 * Checks startup and shutdown. A Setting.xml written before start must show in the controls and in
 * a saved search tab, and closing must write the same values back. A second instance must close
 * itself while another thread holds the named mutex, with the check triggered by activating the
 * form.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using TwitterServer;
using Xunit;

namespace NorsaTec.Tests
{
    /// <summary>
    /// The start: Setting.xml into the controls, the saved tabs, the mutex, and closing.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void SettingsAreLoadedIntoTheControlsAndClosingWritesThemBack()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                Setting given = Service.AliceSetting();
                // One saved search tab with selection index 1 and its term.
                given.SavedTabInfo = new[] { new TabInfo { lastSearchIndex = 1, lastSearchTarm = "#books" } };
                given.tlCount = 77;
                given.useMailSendMentions = true;
                given.smtpServerPort = 2525;
                given.nameVisibleType = 2;
                given.logMaxTL = 5000;
                given.NgWords = new[] { "spam", "ad" };
                Service.Write(given);

                MainForm form = Ui.Start();
                Ui.Run(() =>
                {
                    Assert.Equal("alice", Ui.Get<ComboBox>(form, "comboBox1").Text);
                    Assert.Equal("alice", Ui.Get<string>(form, "curName"));
                    TabControl tabs = Ui.Get<TabControl>(form, "tabControl4");
                    // The first saved tab is expected at page 5 of tabControl4, as a SearchTab
                    // marked SavedTab.
                    SearchTab saved = Assert.IsType<SearchTab>(tabs.TabPages[5]);
                    Assert.Equal("#books", saved.textBox3.Text);
                    Assert.Equal(1, saved.comboBox2.SelectedIndex);
                    Assert.True(saved.SavedTab);
                    // NumericUpDown values are decimals, hence 77m.
                    Assert.Equal(77m, Ui.Get<NumericUpDown>(form, "numericUpDown3").Value);
                    Assert.True(Ui.Get<CheckBox>(form, "useMnMail").Checked);
                    Assert.Equal(2525m, Ui.Get<NumericUpDown>(form, "portNumber").Value);
                    Assert.Equal(2, Ui.Get<ComboBox>(form, "nameVisibleList").SelectedIndex);
                    Assert.Equal(5000m, Ui.Get<NumericUpDown>(form, "logMaxLineN").Value);
                    // NgWords are shown joined by commas.
                    Assert.Equal("spam,ad", Ui.Get<TextBox>(form, "NgWordText").Text);
                    // the first tab switch keeps the loaded values
                    tabs.SelectedIndex = 2;
                    tabs.SelectedIndex = 0;
                });
                Ui.Close(form);

                // Read after Close; every value, including membersIndex 0, must come back as
                // given.
                Setting back = Service.Read();
                Assert.Equal("alice", back.memberCollection[0].screen_name);
                Assert.Equal(0, back.membersIndex);
                Assert.Equal("#books", back.SavedTabInfo[0].lastSearchTarm);
                Assert.Equal(77, back.tlCount);
                Assert.True(back.useMailSendMentions);
                Assert.Equal(2525, back.smtpServerPort);
                Assert.Equal(2, back.nameVisibleType);
                Assert.Equal(5000, back.logMaxTL);
                Assert.Equal(new[] { "spam", "ad" }, back.NgWords);
            }
        }

        [Fact]
        public void StartingTwiceIsRefusedByTheMutex()
        {
            Ui.NewWorkDir();
            // Another instance holds the named mutex from a thread of its own.
            ManualResetEvent held = new ManualResetEvent(false), done = new ManualResetEvent(false);
            Thread other = new Thread(() =>
            {
                // A mutex must be released by the thread that owns it, so this thread takes it and
                // waits on done before releasing.
                using (Mutex m = new Mutex(false, "WNTwit"))
                {
                    // If the mutex cannot be taken within 10 seconds, held is never set and the
                    // assert below fails.
                    if (!m.WaitOne(10000)) return;
                    held.Set();
                    done.WaitOne();
                    m.ReleaseMutex();
                }
            });
            other.Start();
            Assert.True(held.WaitOne(10000), "the mutex is still held");
            try
            {
                // Cleared so only messages from this second form are checked.
                lock (Ui.Messages) Ui.Messages.Clear();
                MainForm second = Ui.Run(() => { MainForm f = new MainForm(); f.Show(); return f; });
                // The instance check runs on activation, after which the form must dispose itself.
                Ui.Run(() => Ui.Call(second, "OnActivated", EventArgs.Empty));
                Ui.Wait(() => second.IsDisposed);
                Assert.Contains(Ui.Messages, m => m.Contains("多重起動はできません"));
                // A refused instance must not write Setting.xml.
                Assert.False(System.IO.File.Exists("Setting.xml"));
            }
            finally
            {
                // Runs even when an assert fails, so the other thread releases the mutex and Join
                // returns.
                done.Set();
                other.Join();
            }
        }
    }
}
