using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using NorsaTecIPlugin;
using TwitterServer;
using Xunit;

namespace NorsaTec.Tests
{
    /// <summary>
    /// Plugin tabs: the example plugin in the plugin folder, found at start and opened from the row menu.
    /// </summary>
    public class PluginTests
    {
        /// <summary>Right-clicks bob's "#diy" row on the home grid and clicks the example plugin's "#diy" entry.</summary>
        static IWNTwitTab Open(MainForm form)
        {
            C1FlexGrid grid = Ui.Run(() => Ui.Get<C1FlexGrid>(form, "dataGridView1"));
            Func<int> row = () => Enumerable.Range(1, grid.Rows.Count - 1).FirstOrDefault(r => grid.Rows[r]["Id"].ToString() == "1001");
            Ui.Wait(() => row() > 0);
            return Ui.Run(() =>
            {
                grid.FirstDisplayedScrollingRowIndex = row() - 1;
                Rectangle at = grid.GetRowDisplayRectangle(row() - 1, false);
                Ui.Call(form, "dataGridView1_MouseUp", grid, new MouseEventArgs(MouseButtons.Right, 1, at.X + at.Width / 2, at.Y + at.Height / 2, 0));
                ContextMenuStrip menu = Ui.Get<ContextMenuStrip>(form, "tmpStrip");
                ToolStripMenuItem plugin = menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "ハッシュタグ表示(例)");
                Assert.Equal(new[] { "#diy" }, plugin.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                plugin.DropDownItems[0].PerformClick();
                menu.Close();
                return (IWNTwitTab)Ui.Get<TabControl>(form, "tabControl4").SelectedTab;
            });
        }

        [Fact]
        public void TheExamplePluginOpensFromTheRowMenuGetsAndPostsThroughTheHostAndCloses()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                Service.Write(Service.AliceSetting());
                MainForm form = Ui.Start();
                Ui.Run(() =>
                {
                    PluginInfo info = Ui.Get<PluginInfo[]>(form, "pluginfos").Single();
                    Assert.Equal("HashTagViewer.HashTagTab", info.Name);
                    Assert.Equal(SupportType.Hash, info.stype);
                    Assert.True(Ui.Get<bool>(form, "useMenuPluginHash"));
                    Assert.False(Ui.Get<bool>(form, "useMenuPluginUrl") || Ui.Get<bool>(form, "useMenuPluginUser"));
                });

                // opening searches the tag through the host (sync)
                IWNTwitTab tab = Open(form);
                Ui.Run(() =>
                {
                    Assert.Equal("#diy", tab.Text);
                    Assert.Contains("@bob: Good morning! Building a shed today #diy", Ui.Get<ListBox>(tab, "list").Items.Cast<string>());
                });

                // POST on the tab posts the text with the tag, then reloads through the host (async)
                Ui.Run(() =>
                {
                    Ui.Get<TextBox>(form, "textBox1").Text = "from the plugin";
                    Ui.Call(form, "button1_Click", Ui.Get<Button>(form, "button1"), EventArgs.Empty);
                });
                Assert.Contains(server.GetStatuses(), s => s.User.ScreenName == "alice" && s.Text == "from the plugin #diy");
                Ui.Wait(() => Ui.Get<ListBox>(tab, "list").Items.Contains("@alice: from the plugin #diy"));
                Assert.Equal("投稿しました", Ui.Run(() => Ui.Get<Label>(tab, "info").Text));

                // a post the plugin makes through the host's own callback carries its text once
                IWNTwitTab.PostTwitterDelegate post = (IWNTwitTab.PostTwitterDelegate)typeof(IWNTwitTab)
                    .GetField("PostTwitter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(tab);
                post(tab, "https://api.twitter.com/1.1/statuses/update.json", "status=plugin%20itself");
                Assert.Equal("plugin itself", server.GetStatuses().First().Text);

                // the tab's own close button, the tab menu's close and unload all dispose it
                Ui.Run(() => tab.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<Button>()).Single(b => b.Text == "閉じる").PerformClick());
                Assert.True(tab.IsDisposed);
                tab = Open(form);
                Ui.Run(() => Ui.Call(form, "CloseTabToolStripMenuItem_Click", null, EventArgs.Empty));
                Assert.True(tab.IsDisposed);
                tab = Open(form);
                Ui.Run(() => Ui.Call(form, "UnLoadTabToolStripMenuItem_Click", null, EventArgs.Empty));
                Assert.True(tab.IsDisposed);
                Ui.Close(form);
            }
        }
    }
}
