/*
 * A tab page that shows search results in a grid, with a top panel for picking a search kind,
 * entering a term, choosing a list and setting an auto-reload interval. Grid key, mouse-up and
 * double-click events, list reloads and timer ticks are passed to whoever subscribes to its public
 * events, so the actual searching and list loading live outside the class. A Windows Forms timer,
 * rebuilt whenever auto reload is switched on, calls the reload subscriber with this tab. A small
 * close button is painted at the right end of the panel, and a click inside it disposes the tab.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Security.Policy;
using System.ComponentModel.Design;
using System.Drawing;
using System.Data;
using System.Web;
using System.Windows.Forms;

namespace NorsaTec
{
    public partial class SearchTab : TabPage
    {
        /// <summary>
        /// Handler shapes for the forwarded events; dgReloadAction receives the tab itself so one
        /// subscriber can serve many tabs.
        /// </summary>
        public delegate void dgMouseDeleg(object sender, MouseEventArgs e);
        public delegate void dgReloadAction(SearchTab st);
        public delegate void dgButtonDown(object sender, EventArgs e);
        public delegate void dgKeyDownDeleg(object sender, KeyEventArgs e);
        public delegate bool simpleDelegate();

        /// <summary>
        /// Result table whose columns are set up by MainForm.makeColumns in the constructor.
        /// </summary>
        public DataTable tabTimeLine;

        public int tabIndex;
        public int lastSearchType = -1;
        public int moreReadType = -1;
        public string moreReadParam = string.Empty;
        public int lastSearchPage = -1;      // 過去検索機能用(ユーザータイム)
        public string lastUrl = "";     // 過去検索機能用(検索THL用URL)
        public string moreReadTarget = string.Empty;
        public DateTime lastDateTime = DateTime.MaxValue;       // 過去検索機能用(ユーザータイム)
        public string lastSearchTerm = "";   // lastSearchType == 2の場合のToユーザー名
        public string lastListName = "";
        public string moreCursor = string.Empty;        // json用の過去ログ検索用
        public string more2Cursor = string.Empty;       // json用の過去ログ検索用
        /// <summary>
        /// Must be true for a timer tick to call the auto-reload subscriber; otherwise ticks only
        /// restart the timer.
        /// </summary>
        public bool autoLine;
        public bool SavedTab;
        public int SavedTabInfoNo = 0;
        /// <summary>
        /// Set to true after every close-button draw.
        /// </summary>
        public bool drawed;

        /// <summary>
        /// Replaced with a new instance each time auto reload is switched on.
        /// </summary>
        System.Windows.Forms.Timer tm = new System.Windows.Forms.Timer();
        TabControl parent;

        event dgMouseDeleg mouseUpHandler;
        /// <summary>
        /// Each event here keeps its delegate in a private field and serializes add and remove
        /// under a lock on the instance; the raising methods below check that field for null first,
        /// so an event with no subscriber does nothing.
        /// </summary>
        public event dgMouseDeleg OnDgMouseUp
        {
            add
            {
                lock (this)
                {
                    mouseUpHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    mouseUpHandler -= value;
                }
            }
        }

        event dgMouseDeleg doubleClickHandler;
        public event dgMouseDeleg OnDgDoubleClick
        {
            add
            {
                lock (this)
                {
                    doubleClickHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    doubleClickHandler -= value;
                }
            }
        }

        event dgKeyDownDeleg keyDownHandler;
        public event dgKeyDownDeleg OnDgKeyDown
        {
            add
            {
                lock (this)
                {
                    keyDownHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    keyDownHandler -= value;
                }
            }
        }

        event dgButtonDown userInfoButtonHandler;
        public event dgButtonDown OnUInfoGetButtonDown
        {
            add
            {
                lock (this)
                {
                    userInfoButtonHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    userInfoButtonHandler -= value;
                }
            }
        }

        event dgReloadAction autoReloadHandler;
        public event dgReloadAction AutoReloadEvent
        {
            add
            {
                lock (this)
                {
                    autoReloadHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    autoReloadHandler -= value;
                }
            }
        }

        event simpleDelegate listUpdateHandler;
        /// <summary>
        /// The subscriber returns false when loading the lists fails, which makes the menu handler
        /// show an error box.
        /// </summary>
        public event simpleDelegate listUpdate
        {
            add
            {
                lock (this)
                {
                    listUpdateHandler += value;
                }
            }
            remove
            {
                lock (this)
                {
                    listUpdateHandler -= value;
                }
            }
        }

        public void updateTabName()
        {
        }

        /// <summary>
        /// The base class paints first, and only then is the close button drawn on top on WM_PAINT
        /// (0xF), so the normal paint cannot cover it.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            switch (m.Msg)
            {
                case 0xF:
                    {
                        DrawTabCloseButton();
                        break;
                    }
            }
        }

        private void DrawTabCloseButton()
        {
            // The cast expects the tab to sit inside a TabControl by the time it paints; any other
            // parent throws here, and no parent leaves parent null for the next call.
            parent = (TabControl)this.Parent;
            // The graphics object is created on demand and disposed right after drawing, so
            // nothing holds it between paints.
            Graphics g = panel1.CreateGraphics();
            Rectangle rect = Rectangle.Empty;

            Point pt = parent.PointToClient(Cursor.Position);

            rect = this.GetTabCloseButtonRect(this.tabIndex);
            ControlPaint.DrawCaptionButton(g, rect, CaptionButton.Close, ButtonState.Flat);

            g.Dispose();
            g = null;
            drawed = true;
        }

        /// <summary>
        /// The rectangle is a 16 by 16 square placed 20 pixels in from the right edge and 2 down
        /// from the top of panel1; with the designer width of 703 it sits at X 683, Y 2.
        /// </summary>
        private Rectangle GetTabCloseButtonRect(int index)
        {
            Rectangle r = panel1.ClientRectangle;

            r.X = r.Right - 20;
            r.Y = r.Top + 2;
            r.Width = 16;
            r.Height = 16;

            return r;
        }

        public SearchTab()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so these settings override the designer's values,
            // such as row height 26 instead of 16.
            parent = (TabControl)this.Parent;

            //色々初期化

            tabTimeLine = new DataTable();
            MainForm.makeColumns(tabTimeLine);

            this.MouseEnter += new EventHandler(SearchTab_MouseEnter);
            // Clicks on the panel are tested against the close-button rectangle, which uses the
            // same panel coordinates as the click point.
            panel1.MouseClick += new MouseEventHandler(panel1_MouseClick);

            dataGridView3.Styles.Normal.BackColor = Color.White;
            dataGridView3.Styles.Alternate.BackColor = Color.FromArgb(240, 255, 255);
            dataGridView3.Rows.DefaultSize = 26;
            dataGridView3.Styles.Add("RowColor");
            dataGridView3.Styles["RowColor"].BackColor = Color.FromArgb(0xFF, 222, 222);
        }

        private bool IsOnTabCloseButton(Point pt)
        {
            //クローズボタンが押された時に動作
            if (GetTabCloseButtonRect(tabIndex).Contains(pt))
            {
                return true;
            }
            return false;
        }

        //xのところをクリックするとタブを閉じる
        private void panel1_MouseClick(object sender, MouseEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);

            if (IsOnTabCloseButton(pt))
            {
                // Disposing the page closes the tab.
                Dispose();
            }
        }

        private void UserInfoButton_Click(object sender, EventArgs e)
        {
            if (userInfoButtonHandler != null)
            {
                userInfoButtonHandler(sender, e);
            }
        }

        private void SearchTab_MouseEnter(object sender, EventArgs e)
        {
            DrawTabCloseButton();
        }

        private void dataGridView3_KeyDown(object sender, KeyEventArgs e)
        {
            if (keyDownHandler != null)
            {
                keyDownHandler(sender, e);
            }
        }

        private void dataGridView3_MouseUp(object sender, MouseEventArgs e)
        {
            if (mouseUpHandler != null)
            {
                mouseUpHandler(sender, e);
            }
        }

        private void dataGridView3_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (doubleClickHandler != null)
            {
                doubleClickHandler(sender, e);
            }
        }

        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the first two kinds, index 0 and 1, take a typed term; every later index
            // disables the text box.
            if (comboBox2.SelectedIndex > 1)
            {
                textBox3.Enabled = false;
            }
            else
            {
                textBox3.Enabled = true;
            }
            switch (comboBox2.SelectedIndex)
            {
                case 0:
                case 1:
                    {
                        listDrop.Enabled = false;
                        autoReload.Enabled = true;
                        reloadTiming.Enabled = true;
                        break;
                    }

                // Index 11 is the last item in comboBox2 and the only one that uses listDrop.
                case 11:
                    {
                        // If the lists are not loaded yet, a reload is tried first; if they are
                        // still not loaded, break leaves the other controls as they were, and the
                        // text box stays disabled from above.
                        if (MainForm.listLoaded == false)
                        {
                            toolStripMenuItem1_Click(sender, e);
                            if (MainForm.listLoaded == false)
                            {
                                break;
                            }
                        }

                        listDrop.Enabled = true;
                        autoReload.Enabled = true;
                        reloadTiming.Enabled = true;

                        // With an empty list set the old entries are kept, not cleared.
                        if (MainForm.listData.Count > 0)
                        {
                            listDrop.Items.Clear();
                            foreach (KeyValuePair<string, string> kvp in MainForm.listData)
                            {
                                listDrop.Items.Add(kvp.Key);
                            }
                        }

                        break;
                    }
                // For example, index 7 disables the term box, listDrop and both reload controls.
                default:
                    {
                        listDrop.Enabled = false;
                        autoReload.Enabled = false;
                        reloadTiming.Enabled = false;
                        break;
                    }
            }
        }

        private void autoReload_CheckedChanged(object sender, EventArgs e)
        {
            if (autoReload.Checked)
            {
                if (tm != null)
                {
                    // The old timer is disposed first so its ticks stop before a fresh one starts.
                    tm.Dispose();
                }
                tm = new System.Windows.Forms.Timer();
                // reloadTiming holds seconds between 20 and 500, so the interval is 20000 to
                // 500000 ms; the default 60 gives 60000.
                tm.Interval = (int)reloadTiming.Value * 1000;
                tm.Enabled = true;
                // Attaching the handler just after enabling is fine, because a Windows Forms timer
                // can only tick through the message loop on this same thread.
                tm.Tick += new EventHandler(tm_Tick);
            }
            else
            {
                if (tm != null)
                {
                    tm.Enabled = false;
                    tm.Dispose();
                }
            }
        }

        private void tm_Tick(object sender, EventArgs e)
        {
            // ２重の割り込みを防ぐため、
            tm.Enabled = false;
            try
            {
                if (this.autoLine
                    && autoReloadHandler != null)
                {
                    autoReloadHandler(this);
                }
            }
            finally
            {
                // Runs even if the subscriber throws, and restarts only while auto reload is still
                // checked.
                if (autoReload.Checked)
                {
                    tm.Enabled = true;
                }
            }
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // With no subscriber, nothing happens and listDrop keeps its items.
            if (listUpdateHandler != null)
            {
                if (listUpdateHandler() == false)
                {
                    MessageBox.Show(this, "リスト読込に失敗しました", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The dropdown shows only the keys of MainForm.listData, in its enumeration order.
                if (MainForm.listData.Count > 0)
                {
                    listDrop.Items.Clear();
                    foreach (KeyValuePair<string, string> kvp in MainForm.listData)
                    {
                        listDrop.Items.Add(kvp.Key);
                    }
                }
            }
        }

        private void reloadTiming_ValueChanged(object sender, EventArgs e)
        {
            if (tm != null)
            {
                // Keeps a running timer in step with the spinner; 90 seconds becomes 90000 ms.
                tm.Interval = (int)reloadTiming.Value * 1000;
            }
        }
    }
}
