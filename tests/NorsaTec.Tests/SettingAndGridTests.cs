/*
 * Checks three parts of the form: the Setting XML round-trip through saveSetting, the pause that
 * routes new rows to timelineDtCpy, and bandWidth showing rows added after binding, newest first.
 * Each test starts the form in a fresh working folder and calls private members through Ui on the
 * UI thread.
 */
using System;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using C1.Win.C1FlexGrid;
using Xunit;

namespace NorsaTec.Tests
{
    /// <summary>
    /// The settings file, rows held while paused, and the grid's live view.
    /// </summary>
    public class SettingAndGridTests
    {
        [Fact]
        public void SettingWrittenBySaveSettingReadsBackEqual()
        {
            Ui.NewWorkDir();
            MainForm form = Ui.Start();
            // Fills settingData with one entry per collection and some edge values, saves it, and
            // captures the serializer's XML of that same object for comparison.
            string written = Ui.Run(() =>
            {
                Setting s = Ui.Get<Setting>(form, "settingData");
                s.memberCollection = new[] { new Members { screen_name = "alice", token = "t", tokensecret = "s" } };
                s.SavedTabInfo = new[] { new TabInfo { lastSearchIndex = 1, lastSearchTarm = "#tag" } };
                s.muteUserList = new[] { new muteInfo { userName = "dave", lastStatus = "hi", muteDate = new DateTime(2020, 1, 2) } };
                s.searchHistory.Add("@bob");
                // A decimal beyond long's range and a fractional font size check that numbers
                // round-trip exactly.
                s.lastLogId = 12345678901234567890m;
                s.fontSize = 10.5f;
                Ui.Call(form, "saveSetting");
                return Xml(s);
            });
            Setting read;
            using (StreamReader sr = new StreamReader("Setting.xml"))
            {
                read = (Setting)new XmlSerializer(typeof(Setting)).Deserialize(sr);
            }
            Ui.Close(form);
            // The whole-XML comparison catches any member lost; the field asserts give clearer
            // failures.
            Assert.Equal(written, Xml(read));
            Assert.Equal("alice", read.memberCollection[0].screen_name);
            Assert.Equal("#tag", read.SavedTabInfo[0].lastSearchTarm);
            Assert.Equal("dave", read.muteUserList[0].userName);
            // searchHistory is a non-generic AutoCompleteStringCollection; the Cast extension
            // yields strings for Assert.Contains.
            Assert.Contains("@bob", read.searchHistory.Cast());
            // No Setting.xml.tmp may remain after saving.
            Assert.False(File.Exists("Setting.xml.tmp"));
        }

        [Fact]
        public void NewRowsGoToTheCopyTableWhilePaused()
        {
            Ui.NewWorkDir();
            MainForm form = Ui.Start();
            Ui.Run(() =>
            {
                DataTable live = Ui.Get<DataTable>(form, "timelineDt");
                // Unpaused, getNewRow makes the row for the table it is given.
                Assert.Same(live, ((DataRow)Ui.Call(form, "getNewRow", live)).Table);

                // The first click pauses. New rows then belong to timelineDtCpy, and GridAddRow
                // leaves the live table empty.
                Ui.Call(form, "PauseToolStripMenuItem_Click", null, EventArgs.Empty);
                DataTable copy = Ui.Get<DataTable>(form, "timelineDtCpy");
                DataRow held = (DataRow)Ui.Call(form, "getNewRow", live);
                Assert.Same(copy, held.Table);
                Fill(held, 1, new DateTime(2020, 1, 1));
                Ui.Call(form, "GridAddRow", Ui.Get(form, "dataGridView1"), live, held);
                Assert.Equal(0, live.Rows.Count);
                Assert.Equal(1, copy.Rows.Count);

                // The second click resumes: the held row moves into the live table and getNewRow
                // targets it again.
                Ui.Call(form, "PauseToolStripMenuItem_Click", null, EventArgs.Empty);
                Assert.Equal(1, live.Rows.Count);
                Assert.Same(live, ((DataRow)Ui.Call(form, "getNewRow", live)).Table);
            });
            Ui.Close(form);
        }

        [Fact]
        public void GridShowsRowsAddedAfterBindingNewestFirst()
        {
            Ui.NewWorkDir();
            MainForm form = Ui.Start();
            Ui.Run(() =>
            {
                DataTable dt = new DataTable();
                MainForm.makeColumns(dt);
                C1FlexGrid grid = Ui.Get<C1FlexGrid>(form, "dataGridView1");
                grid.DataSource = dt;
                Ui.Call(form, "bandWidth", grid);
                // Rows are added out of order (2, 3, 1) and must show by Time, newest first: 3, 2,
                // 1. The count of 4 includes the header row.
                foreach (int day in new[] { 2, 3, 1 })
                {
                    DataRow dr = dt.NewRow();
                    Fill(dr, day, new DateTime(2020, 1, day));
                    dt.Rows.Add(dr);
                }
                Ui.Call(form, "bandWidth", grid);
                Assert.Equal(4, grid.Rows.Count);
                Assert.Equal("3", grid.Rows[1]["Id"].ToString());
                Assert.Equal("2", grid.Rows[2]["Id"].ToString());
                Assert.Equal("1", grid.Rows[3]["Id"].ToString());
                Assert.True(grid.Visible);
            });
            Ui.Close(form);
        }

        /// <summary>
        /// Sets only the columns the tests read, plus Time for ordering; other columns keep their
        /// defaults.
        /// </summary>
        static void Fill(DataRow dr, int id, DateTime time)
        {
            dr["Id"] = id;
            dr["Name"] = dr["ScreenName"] = "bob";
            dr["Status"] = dr["StatusOrigin"] = "status " + id;
            dr["Time"] = time;
        }

        static string Xml(Setting s)
        {
            StringWriter sw = new StringWriter();
            new XmlSerializer(typeof(Setting)).Serialize(sw, s);
            return sw.ToString();
        }
    }

    static class Extensions
    {
        /// <summary>
        /// Yields the non-generic collection as strings, so it can be used where an IEnumerable of
        /// string is needed.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> Cast(this System.Windows.Forms.AutoCompleteStringCollection c)
        {
            foreach (string s in c) yield return s;
        }
    }
}
