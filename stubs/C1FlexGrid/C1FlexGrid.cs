// A small stand-in for the commercial C1FlexGrid control, written from its callers in this
// project. It is a DataGridView bound to a DataView of the DataTable given as DataSource. Grid
// row 0 is the column header row and grid column 0 the row header column, so data row i of the
// view is grid row i + 1 and DataTable column n is grid column n + 1.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using GridHitTestInfo = C1.Win.C1FlexGrid.HitTestInfo;

namespace C1.Win.C1FlexGrid
{
    public class C1FlexGrid : DataGridView
    {
        private readonly int uiThreadId = Thread.CurrentThread.ManagedThreadId;
        private readonly GridSource source;
        private readonly System.Threading.Timer replayTimer;
        private readonly List<KeyValuePair<ListChangedEventArgs, DataRow>> posted = new List<KeyValuePair<ListChangedEventArgs, DataRow>>();
        private readonly ConditionalWeakTable<DataRow, CellStyle> rowStyles = new ConditionalWeakTable<DataRow, CellStyle>();
        private readonly HashSet<DataRow> changedRows = new HashSet<DataRow>();
        private Dictionary<DataRow, int> rowHeights = new Dictionary<DataRow, int>();
        private string measuredLayout;
        private DataTable table;
        private DataView view;
        private SortFlags sortFlags;
        private int sortCol;
        private bool postQueued;
        private int resetPending;
        private SelectionModeEnum selectionMode;
        private AllowDraggingEnum allowDragging;

        public event ListChangedEventHandler AfterDataRefresh;

        public C1FlexGrid()
        {
            source = new GridSource(this);
            replayTimer = new System.Threading.Timer(PostReplay);
            Rows = new RowCollection(this);
            Cols = new ColumnCollection(this);
            Styles = new CellStyleCollection();
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            ReadOnly = true;
            SelectionMode = SelectionModeEnum.Row;
            BackgroundColor = SystemColors.Window;
            base.DataSource = source;
        }

        // Always a DataTable or null. Setting the bound table again does nothing.
        public new object DataSource
        {
            get { return table; }
            set
            {
                if (value != null && !(value is DataTable))
                    throw new ArgumentException("DataSource must be a DataTable.");
                if (value != table)
                    Bind((DataTable)value);
            }
        }

        public new RowCollection Rows { get; private set; }
        public ColumnCollection Cols { get; private set; }
        public CellStyleCollection Styles { get; private set; }
        public string ColumnInfo { get; set; }
        public FocusRectEnum FocusRect { get; set; }
        internal DataView View => view;

        public bool AllowEditing
        {
            get { return !ReadOnly; }
            set { ReadOnly = !value; }
        }

        public AllowDraggingEnum AllowDragging
        {
            get { return allowDragging; }
            set
            {
                allowDragging = value;
                AllowUserToOrderColumns = value == AllowDraggingEnum.Columns || value == AllowDraggingEnum.Both;
            }
        }

        public new SelectionModeEnum SelectionMode
        {
            get { return selectionMode; }
            set
            {
                selectionMode = value;
                bool rowMode = value == SelectionModeEnum.Row || value == SelectionModeEnum.RowRange || value == SelectionModeEnum.ListBox;
                base.SelectionMode = rowMode ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.CellSelect;
                MultiSelect = value == SelectionModeEnum.RowRange || value == SelectionModeEnum.ListBox || value == SelectionModeEnum.CellRange;
            }
        }

        // Grid rows of the selection; with nothing selected both are 0.
        public CellRange Selection
        {
            get
            {
                CellRange range = new CellRange();
                foreach (DataGridViewRow row in SelectedRows)
                {
                    range.r1 = range.r1 == 0 ? row.Index + 1 : Math.Min(range.r1, row.Index + 1);
                    range.r2 = Math.Max(range.r2, row.Index + 1);
                }
                if (range.r1 == 0 && CurrentCellAddress.Y >= 0)
                    range.r1 = range.r2 = CurrentCellAddress.Y + 1;
                return range;
            }
        }

        public object this[int row, string colName]
        {
            get { return Rows[row][colName]; }
            set { Rows[row][colName] = value; }
        }

        protected override bool ShowFocusCues => FocusRect != FocusRectEnum.None && base.ShowFocusCues;

        public new GridHitTestInfo HitTest(int x, int y)
        {
            DataGridView.HitTestInfo hit = base.HitTest(x, y);
            switch (hit.Type)
            {
                case DataGridViewHitTestType.ColumnHeader:
                case DataGridViewHitTestType.TopLeftHeader:
                    return new GridHitTestInfo(0);
                case DataGridViewHitTestType.Cell:
                case DataGridViewHitTestType.RowHeader:
                    return new GridHitTestInfo(hit.RowIndex + 1);
                default:
                    return new GridHitTestInfo(-1);
            }
        }

        // Select(-1, 0) clears the selection; a column of -1 selects the whole row.
        public void Select(int row, int col)
        {
            if (row < 1 || row > base.Rows.Count)
            {
                CurrentCell = null;
                ClearSelection();
                return;
            }
            DataGridViewColumn column = col >= 1 && col <= Columns.Count ? Columns[col - 1] : null;
            if (column == null || !column.Visible)
                column = Columns.GetFirstColumn(DataGridViewElementStates.Visible);
            if (column != null)
                CurrentCell = base.Rows[row - 1].Cells[column.Index];
            if (col < 0)
                base.Rows[row - 1].Selected = true;
        }

        // Scrolls the least needed to show the row; rows past either end are clamped.
        public void ShowCell(int row, int col)
        {
            int count = base.Rows.Count;
            if (count == 0)
                return;
            int index = Math.Max(0, Math.Min(row - 1, count - 1));
            int first = FirstDisplayedScrollingRowIndex;
            int shown = Math.Max(1, DisplayedRowCount(false));
            if (first < 0 || index < first)
                FirstDisplayedScrollingRowIndex = index;
            else if (index >= first + shown)
                FirstDisplayedScrollingRowIndex = index - shown + 1;
        }

        // Sorts the bound view by a grid column; the sort is kept for later rows and tables.
        public void Sort(SortFlags order, int col)
        {
            sortFlags = order;
            sortCol = col;
            string text = SortText();
            if (view != null && view.Sort != text)
                view.Sort = text;
        }

        // Fits each row to its tallest visible cell. Heights measured before are reused while the
        // column layout is the same and the row has not changed since.
        public void AutoSizeRows()
        {
            string layout = RowTemplate.Height + "|" + Font;
            foreach (DataGridViewColumn column in Columns)
            {
                Column settings = Cols[column.Index + 1];
                layout += "|" + column.Visible + column.Width + settings.Style.Font + settings.Style.WordWrap + settings.Format;
            }
            if (layout != measuredLayout)
                rowHeights.Clear();
            measuredLayout = layout;
            Dictionary<DataRow, int> heights = new Dictionary<DataRow, int>();
            try
            {
                for (int i = 0; view != null && i < view.Count; i++)
                {
                    DataRow dataRow = view[i].Row;
                    int height;
                    if (changedRows.Contains(dataRow) || !rowHeights.TryGetValue(dataRow, out height))
                    {
                        height = RowTemplate.Height;
                        foreach (DataGridViewColumn column in Columns)
                        {
                            if (column.Visible)
                                height = Math.Max(height, MeasureCell(dataRow[column.DataPropertyName], column));
                        }
                    }
                    heights[dataRow] = height;
                }
            }
            catch (Exception ex) when (IsRace(ex))
            {
                // Another thread changed the table meanwhile; the rows measured so far are kept.
            }
            rowHeights = heights;
            changedRows.Clear();
            ApplyRowHeights();
        }

        internal CellStyle GetRowStyle(DataRow dataRow)
        {
            CellStyle style;
            return dataRow != null && rowStyles.TryGetValue(dataRow, out style) ? style : null;
        }

        // Row styles belong to DataRows, so they follow their rows when the view changes order.
        internal void SetRowStyle(DataRow dataRow, CellStyle style)
        {
            if (dataRow == null)
                return;
            rowStyles.Remove(dataRow);
            if (style != null)
                rowStyles.Add(dataRow, style);
            Invalidate();
        }

        // Row heights belong to DataRows, so they follow their rows when the view changes order.
        internal void ApplyRowHeights()
        {
            DataGridViewRowCollection gridRows = base.Rows;
            SuspendLayout();
            try
            {
                int count = view == null ? 0 : Math.Min(view.Count, gridRows.Count);
                for (int i = 0; i < count; i++)
                {
                    int height;
                    if (!rowHeights.TryGetValue(view[i].Row, out height))
                        height = RowTemplate.Height;
                    height = Math.Max(height, gridRows[i].MinimumHeight);
                    if (gridRows[i].Height != height)
                        gridRows[i].Height = height;
                }
            }
            catch (Exception ex) when (IsRace(ex))
            {
                // Another thread changed the table meanwhile; the next change applies the heights.
            }
            finally
            {
                ResumeLayout();
            }
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            Column column = Cols[e.ColumnIndex + 1];
            Styles.Normal.ApplyTo(e.CellStyle);
            if (e.RowIndex % 2 == 1)
                Styles.Alternate.ApplyTo(e.CellStyle);
            column.Style.ApplyTo(e.CellStyle);
            CellStyle rowStyle = view != null && e.RowIndex >= 0 && e.RowIndex < view.Count ? GetRowStyle(view[e.RowIndex].Row) : null;
            if (rowStyle != null)
                rowStyle.ApplyTo(e.CellStyle);
            if (Columns[e.ColumnIndex] is DataGridViewImageColumn && !(e.Value is Image))
            {
                // Mono cannot convert DBNull to an image, so an empty icon cell stays blank.
                e.Value = null;
                e.FormattingApplied = true;
            }
            else if (!string.IsNullOrEmpty(column.Format) && e.Value is IFormattable)
            {
                e.Value = ((IFormattable)e.Value).ToString(column.Format, null);
                e.FormattingApplied = true;
            }
            else if (e.Value is string)
            {
                // Mono paints cell text with '&' as a mnemonic prefix; doubled, each shows as itself.
                e.Value = ((string)e.Value).Replace("&", "&&");
                e.FormattingApplied = true;
            }
        }

        // Mono's DataGridView keeps the font it was made with in its default cell style: a font
        // set later is given to the cells here, and rows fitted before are fitted to it.
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            DefaultCellStyle.Font = Font;
            if (measuredLayout != null)
                AutoSizeRows();
        }

        // A right-click on a data row opens the caller's row menu (MouseUp), so it does not also
        // open a parent's context menu; elsewhere the request goes on as before.
        protected override void WndProc(ref Message m)
        {
            const int WM_CONTEXTMENU = 0x007B;
            if (m.Msg == WM_CONTEXTMENU && ContextMenuStrip == null)
            {
                long position = m.LParam.ToInt64();
                Point point = PointToClient(new Point((short)(position & 0xFFFF), (short)((position >> 16) & 0xFFFF)));
                if (HitTest(point.X, point.Y).Row > 0)
                    return;
            }
            base.WndProc(ref m);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                base.OnPaint(e);
            }
            catch (Exception ex) when (IsRace(ex))
            {
                // Another thread changed the table during the paint; its change repaints the grid.
            }
        }

        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            // A cell that cannot be shown stays blank instead of opening an error dialog.
            e.ThrowException = false;
            base.OnDataError(false, e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ReplayPosted();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                replayTimer.Dispose();
                if (view != null)
                    view.Dispose();
                view = null;
            }
            base.Dispose(disposing);
        }

        private void Bind(DataTable newTable)
        {
            DataView oldView = view;
            bool sameColumns = newTable != null && Columns.Count == newTable.Columns.Count;
            for (int i = 0; sameColumns && i < Columns.Count; i++)
                sameColumns = Columns[i].DataPropertyName == newTable.Columns[i].ColumnName;
            table = newTable;
            view = newTable == null ? null : new DataView(newTable);
            if (view != null)
                view.Sort = SortText();
            if (sameColumns)
            {
                // Same schema, as with the empty table bound while a timeline reloads: the
                // columns and their settings stay.
                source.DataSource = view;
            }
            else
            {
                base.DataSource = null;
                Columns.Clear();
                if (newTable != null)
                {
                    foreach (DataColumn dataColumn in newTable.Columns)
                        Columns.Add(CreateColumn(dataColumn));
                }
                source.DataSource = view;
                base.DataSource = source;
                Cols.ApplyAll();
            }
            if (oldView != null)
                oldView.Dispose();
            ApplyRowHeights();
        }

        private static DataGridViewColumn CreateColumn(DataColumn dataColumn)
        {
            DataGridViewColumn column;
            if (typeof(Image).IsAssignableFrom(dataColumn.DataType))
            {
                column = new DataGridViewImageColumn();
                column.DefaultCellStyle.NullValue = null;
            }
            else
            {
                column = new DataGridViewTextBoxColumn();
            }
            column.Name = dataColumn.ColumnName;
            column.DataPropertyName = dataColumn.ColumnName;
            column.HeaderText = dataColumn.Caption;
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
            return column;
        }

        private string SortText()
        {
            if (table == null || sortCol < 1 || sortCol > table.Columns.Count)
                return string.Empty;
            if ((sortFlags & SortFlags.Descending) != 0)
                return "[" + table.Columns[sortCol - 1].ColumnName + "] DESC";
            if ((sortFlags & SortFlags.Ascending) != 0)
                return "[" + table.Columns[sortCol - 1].ColumnName + "] ASC";
            return string.Empty;
        }

        private int MeasureCell(object value, DataGridViewColumn column)
        {
            Image image = value as Image;
            if (image != null)
                return image.Height + 4;
            Column settings = Cols[column.Index + 1];
            IFormattable formattable = value as IFormattable;
            string text = formattable != null && !string.IsNullOrEmpty(settings.Format) ? formattable.ToString(settings.Format, null) : Convert.ToString(value);
            Font font = settings.Style.Font ?? Styles.Normal.Font ?? Font;
            if (!settings.Style.WordWrap && !Styles.Normal.WordWrap)
                return TextRenderer.MeasureText(text, font, Size.Empty, TextFormatFlags.NoPrefix).Height + 6;
            Size proposed = new Size(Math.Max(1, column.Width - 6), int.MaxValue);
            return TextRenderer.MeasureText(text, font, proposed, TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix).Height + 6;
        }

        // The errors a DataTable gives when it is read while another thread writes to it.
        private static bool IsRace(Exception ex)
        {
            return ex is InvalidOperationException || ex is IndexOutOfRangeException || ex is ArgumentOutOfRangeException;
        }

        // Called for every change of the bound view. Changes made on the UI thread go to the
        // DataGridView at once; changes made on other threads are queued and replayed on the UI
        // thread, structural ones as one reset.
        private void OnSourceChanged(ListChangedEventArgs e)
        {
            ListChangedType type = e.ListChangedType;
            if (Thread.CurrentThread.ManagedThreadId == uiThreadId)
            {
                if (type == ListChangedType.ItemChanged && view != null && e.NewIndex >= 0 && e.NewIndex < view.Count)
                    changedRows.Add(view[e.NewIndex].Row);
                // Grid rows read their values by position, so a reset or move that keeps the row
                // count needs only a repaint. Rebuilding all rows is slow under Mono, whose
                // DataView resets on every AcceptChanges.
                bool pending = Interlocked.Exchange(ref resetPending, 0) == 1;
                if (!pending && (type == ListChangedType.ItemAdded || type == ListChangedType.ItemDeleted || type == ListChangedType.ItemChanged))
                    source.Forward(e);
                else if (base.Rows.Count != source.Count)
                    source.Forward(new ListChangedEventArgs(ListChangedType.Reset, -1));
                else
                    Invalidate();
                if (pending || type != ListChangedType.ItemChanged)
                    ApplyRowHeights();
                RaiseAfterDataRefresh(e);
                return;
            }
            DataRow changed = null;
            try
            {
                DataView changedView = view;
                if (type == ListChangedType.ItemChanged && changedView != null && e.NewIndex >= 0 && e.NewIndex < changedView.Count)
                    changed = changedView[e.NewIndex].Row;
            }
            catch (Exception ex) when (IsRace(ex))
            {
                // The UI thread removed the row in between.
            }
            lock (posted)
            {
                if (type != ListChangedType.ItemChanged)
                    resetPending = 1;
                if (posted.Count >= 1000)
                {
                    // The queue keeps at most this many (a grid without a handle never replays it);
                    // a reset covers the changes dropped.
                    resetPending = 1;
                    posted.Clear();
                }
                posted.Add(new KeyValuePair<ListChangedEventArgs, DataRow>(e, changed));
                if (postQueued)
                    return;
                postQueued = true;
            }
            // Changes arriving within 40 ms are replayed together, so a busy worker thread
            // cannot keep the UI thread repainting without end.
            replayTimer.Change(40, Timeout.Infinite);
        }

        // Runs on a thread-pool thread once the replay delay has passed.
        private void PostReplay(object state)
        {
            try
            {
                if (IsHandleCreated && !IsDisposed)
                {
                    BeginInvoke(new MethodInvoker(ReplayPosted));
                    return;
                }
            }
            catch (InvalidOperationException)
            {
                // The handle went away in between.
            }
            lock (posted)
            {
                // OnHandleCreated replays the queue once there is a handle.
                postQueued = false;
            }
        }

        private void ReplayPosted()
        {
            List<KeyValuePair<ListChangedEventArgs, DataRow>> changes;
            lock (posted)
            {
                changes = new List<KeyValuePair<ListChangedEventArgs, DataRow>>(posted);
                posted.Clear();
                postQueued = false;
            }
            if (Interlocked.Exchange(ref resetPending, 0) == 1)
                source.ResetBindings(false);
            Invalidate();
            foreach (KeyValuePair<ListChangedEventArgs, DataRow> change in changes)
            {
                if (change.Value != null)
                    changedRows.Add(change.Value);
                if (view != null && change.Key.NewIndex < view.Count)
                    RaiseAfterDataRefresh(change.Key);
            }
        }

        private void RaiseAfterDataRefresh(ListChangedEventArgs e)
        {
            ListChangedEventHandler handler = AfterDataRefresh;
            if (handler != null)
                handler(this, e);
        }

        // Passes the view's changes to the grid instead of straight to the DataGridView.
        private sealed class GridSource : BindingSource
        {
            private readonly C1FlexGrid grid;

            public GridSource(C1FlexGrid grid)
            {
                this.grid = grid;
            }

            public void Forward(ListChangedEventArgs e)
            {
                base.OnListChanged(e);
            }

            protected override void OnListChanged(ListChangedEventArgs e)
            {
                // The base constructor raises a reset before the grid field is set.
                if (grid == null)
                    base.OnListChanged(e);
                else
                    grid.OnSourceChanged(e);
            }
        }
    }
}
