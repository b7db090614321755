// A small stand-in for the commercial C1FlexGrid control, written from its callers in this
// project: the row, column and style objects and the enums the callers use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public enum AllowDraggingEnum { None, Columns, Rows, Both }

    public enum FocusRectEnum { None, Light, Heavy }

    public enum SelectionModeEnum { Default, Cell, CellRange, Row, RowRange, Column, ColumnRange, ListBox }

    [Flags]
    public enum SortFlags { None = 0, Ascending = 1, Descending = 2 }

    public struct CellRange
    {
        public int r1;
        public int r2;
    }

    public class HitTestInfo
    {
        internal HitTestInfo(int row) { Row = row; }

        // 0 is the header row, -1 is outside any row, data rows start at 1.
        public int Row { get; private set; }
    }

    // Styles are read when cells are painted and measured: Normal and Alternate first, then the
    // column's style, then the row's own style. A style only adds what it sets.
    public class CellStyle
    {
        public Color BackColor { get; set; }
        public bool WordWrap { get; set; }
        public Font Font { get; set; }

        internal void ApplyTo(DataGridViewCellStyle target)
        {
            if (!BackColor.IsEmpty)
                target.BackColor = BackColor;
            if (Font != null)
                target.Font = Font;
            if (WordWrap)
                target.WrapMode = DataGridViewTriState.True;
        }
    }

    public class CellStyleCollection
    {
        private readonly Dictionary<string, CellStyle> named = new Dictionary<string, CellStyle>(StringComparer.OrdinalIgnoreCase);

        internal CellStyleCollection()
        {
            Normal = Add("Normal");
            Alternate = Add("Alternate");
        }

        public CellStyle Normal { get; private set; }
        public CellStyle Alternate { get; private set; }

        // Null for a name that was never added.
        public CellStyle this[string name]
        {
            get
            {
                CellStyle style;
                return name != null && named.TryGetValue(name, out style) ? style : null;
            }
        }

        public CellStyle Add(string name)
        {
            CellStyle style = this[name];
            if (style == null)
                named[name] = style = new CellStyle();
            return style;
        }
    }

    // One grid row: the header row (index 0) or the DataRowView shown at index - 1.
    public class Row
    {
        private readonly C1FlexGrid grid;
        private readonly DataRowView item;

        internal Row(C1FlexGrid grid, int index, DataRowView item)
        {
            this.grid = grid;
            this.item = item;
            Index = index;
        }

        public int Index { get; private set; }
        public object DataSource => item;

        public CellStyle Style
        {
            get { return item == null ? null : grid.GetRowStyle(item.Row); }
            set { grid.SetRowStyle(item == null ? null : item.Row, value); }
        }

        // Data rows read and write the raw DataRow value; the header row holds the captions.
        public object this[string col]
        {
            get
            {
                if (item != null)
                    return item.Row[col];
                DataGridViewColumn column = grid.Columns[col];
                return column == null ? null : column.HeaderText;
            }
            set
            {
                if (item != null)
                    item.Row[col] = value;
                else if (grid.Columns[col] != null)
                    grid.Columns[col].HeaderText = Convert.ToString(value);
            }
        }
    }

    public class RowCollection : IEnumerable
    {
        private readonly C1FlexGrid grid;

        internal RowCollection(C1FlexGrid grid) { this.grid = grid; }

        // The header row counts, so an empty grid has one row.
        public int Count => 1 + (grid.View == null ? 0 : grid.View.Count);

        // Height of the header row and of rows that were not auto-sized.
        public int DefaultSize
        {
            get { return grid.RowTemplate.Height; }
            set
            {
                grid.RowTemplate.Height = value;
                grid.ColumnHeadersHeight = Math.Max(4, value);
                grid.ApplyRowHeights();
            }
        }

        public Row this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException("index");
                return new Row(grid, index, index == 0 ? null : grid.View[index - 1]);
            }
        }

        // Removes the DataRow shown in the given grid row from its table.
        public void Remove(int index)
        {
            if (index < 1)
                throw new ArgumentOutOfRangeException("index");
            DataRow dataRow = ((DataRowView)this[index].DataSource).Row;
            dataRow.Table.Rows.Remove(dataRow);
        }

        public IEnumerator GetEnumerator()
        {
            int count = Count;
            for (int i = 0; i < count && i < Count; i++)
                yield return this[i];
        }
    }

    // Column 0 is the row header column. Settings are kept here and given to the DataGridView
    // column whenever one exists at this position, so a column beyond the bound ones is harmless.
    public class Column
    {
        private readonly C1FlexGrid grid;
        private readonly int index;
        private bool visible = true;
        private int width = -1;

        internal Column(C1FlexGrid grid, int index)
        {
            this.grid = grid;
            this.index = index;
            Style = new CellStyle();
        }

        public CellStyle Style { get; private set; }
        public string Format { get; set; }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; Apply(); }
        }

        public int Width
        {
            get { return width >= 0 ? width : index == 0 ? grid.RowHeadersWidth : 100; }
            set { width = value; Apply(); }
        }

        internal void Apply()
        {
            if (index == 0)
            {
                grid.RowHeadersVisible = visible;
                if (width >= 0)
                    grid.RowHeadersWidth = Math.Max(4, width);
            }
            else if (index <= grid.Columns.Count)
            {
                DataGridViewColumn column = grid.Columns[index - 1];
                column.Visible = visible;
                if (width >= 0)
                    column.Width = Math.Min(65535, Math.Max(column.MinimumWidth, width));
            }
        }
    }

    public class ColumnCollection
    {
        private readonly C1FlexGrid grid;
        private readonly List<Column> columns = new List<Column>();

        internal ColumnCollection(C1FlexGrid grid) { this.grid = grid; }

        public Column this[int index]
        {
            get
            {
                if (index < 0)
                    throw new ArgumentOutOfRangeException("index");
                while (columns.Count <= index)
                    columns.Add(new Column(grid, columns.Count));
                return columns[index];
            }
        }

        internal void ApplyAll()
        {
            foreach (Column column in columns)
                column.Apply();
        }
    }
}
