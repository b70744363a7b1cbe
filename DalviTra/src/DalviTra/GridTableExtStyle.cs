/*
 * Models an editable grid table as three parallel lists: columns and rows that hold relative star
 * sizes, and cells that each record a starting row and column plus row and column spans. The
 * insert and delete methods change the row or column list first. They then walk the cells to shift
 * indices, widen or narrow spans that cross the edited line, and add default cells or remove
 * single-span ones. After each edit the list property is reassigned to a copy so a change is
 * raised. Row edits also reassign Type so that header backgrounds follow whichever row is now row
 * 0.
 */
using System;
using PPTParse;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;

namespace DalviTra
{
    public class GridTableExtStyle: ExtensionStyle
    {
        /// <summary>
        /// Each TableColume holds a relative width; the list's Count is the column count that
        /// InsertNewRow uses when it creates cells for a new row.
        /// </summary>
        private List<TableColume>  columes = new List<TableColume>();
        private List<TableRow> rows = new List<TableRow>();
        /// <summary>
        /// Cells are not one per grid slot: a spanning cell covers several slots, and cells are
        /// appended in whatever order edits create them, so position in this collection means
        /// nothing.
        /// </summary>
        private ObservableCollection<TableItem> items = new ObservableCollection<TableItem>();
        /// <summary>
        /// Kept within 0..10 by the LineWidth setter.
        /// </summary>
        private int lineWidth = 1;
        private string lineColor = "#bbb";
        //"": 实线
        //"10 1.5": 虚线
        //"0 5.8 0.1 0.5": 虚点线
        private string lineDashArray = "";

        /// <summary>
        /// Star height given to row 0 by DefaultGridTableExtStyle and by InsertNewRow(0); every
        /// other row keeps 1, so with three rows the first gets 1.15 of 3.15 parts of the height.
        /// </summary>
        [JsonIgnore]
        public static double HeaderStar = 1.15;
        

        private GridTableType type;

        /// <summary>
        /// Setting Type repaints only SystemBackground: GradNormal makes row 0 "#e6e6e6" and the
        /// other rows white, White makes every cell white, and any other value leaves colours as
        /// they are. A cell's Background still prefers a non-transparent custom fill, so those
        /// cells are unaffected.
        /// </summary>
        public GridTableType Type
        {
            get { return type; }
            set
            {
                type = value;

                if (type == GridTableType.GradNormal)
                {
                    // Rows are judged by each cell's own RowIndex, so a cell starting at row 0 and
                    // spanning down is grey as a whole.
                    foreach (TableItem item in items)
                    {
                        if (item.RowIndex == 0)
                        {
                            item.SystemBackground = "#e6e6e6";
                        }
                        else
                        {
                            item.SystemBackground = "#ffffff";
                        }
                    }
                }
                else if (type == GridTableType.White)
                {
                    foreach (TableItem item in items)
                    {
                        item.SystemBackground = "#ffffff";
                    }
                }

                RaisePropertyChanged("Type");
            }
        }
       


        /// <summary>
        /// Calling Add or Insert on the returned List raises nothing, which is why the edit methods
        /// end by assigning a copy back through this setter.
        /// </summary>
        public List<TableColume> Columes
        {
            get { return columes; }
            set
            {
                columes = value;
                RaisePropertyChanged("Columes");
            }
        }

        public List<TableRow> Rows
        {
            get { return rows; }
            set
            {
                rows = value;
                RaisePropertyChanged("Rows");
            }
        }

        public ObservableCollection<TableItem> Items
        {
            get { return items; }
            set
            {
                items = value;
                RaisePropertyChanged("Items");
            }
        }

        /// <summary>
        /// Out-of-range widths are clamped rather than rejected: 15 is stored as 10 and -3 as 0,
        /// and the change is raised in both cases.
        /// </summary>
        public int LineWidth
        {
            get { return lineWidth; }
            set
            {
                lineWidth = value;
                if(lineWidth>10)
                {
                    lineWidth = 10;
                }
                if(lineWidth<0)
                {
                    lineWidth = 0;
                }
                RaisePropertyChanged("LineWidth");
            }
        }

        public string LineColor
        {
            get { return lineColor; }
            set
            {
                lineColor = value;
                RaisePropertyChanged("LineColor");
            }
        }

        public string LineDashArray
        {
            get { return lineDashArray; }
            set
            {
                lineDashArray = value;
                RaisePropertyChanged("LineDashArray");
            }
        }



        /// <summary>
        /// Inserts an empty row before index. A negative index is ignored, and an index at or past
        /// the end appends. Index 0 shifts every cell down and moves the header height onto the new
        /// row. Any other index inserts in the middle and stretches cells whose spans cross the
        /// insertion point.
        /// </summary>
        public void InsertNewRow(int index)
        {
            if(index<0)
            {
                return;
            }

            // With 3 rows and index 7, index becomes 3, one row is appended, and one default cell
            // per column is added at RowIndex 3.
            if (index >= Rows.Count)
            {
                //在最后加
                index = Rows.Count;
                Rows.Add(new TableRow());
                for (int i = 0; i < Columes.Count; i++)
                {
                    Items.Add(TableItem.DefaultTableItem(i, index,type));
                }
            }
            else if (index == 0)
            {
                //在第一个表格前加
                foreach (TableItem item in Items)
                {
                    // Nothing can start above row 0, so every cell simply moves down one and no
                    // span changes.
                    item.RowIndex++;
                }
                Rows.Insert(0, new TableRow());
                // The new first row takes the header height and the former first row, now at index
                // 1, is reset to 1.
                Rows[0].Star = HeaderStar;
                //原来的表头行变回普通行高
                Rows[1].Star = 1;
                for (int i = 0; i < Columes.Count; i++)
                {
                    Items.Add(TableItem.DefaultTableItem(i, 0, type));
                }
            }
            else
            {
                //插入
                Rows.Insert(index, new TableRow());
                // length is read once so that cells appended inside the loop, whose RowIndex
                // equals index, are not visited; visiting them would add still more cells without
                // end.
                for (int i = 0, length = Items.Count; i < length; i++)
                {
                    TableItem item = Items[i];
                    if (item.RowIndex < index)
                    {
                        // A cell at row 1 with RowSpan 2 covers rows 1–2. Inserting at 2 gives 1 +
                        // 2 > 2, so its span becomes 3 and it covers the new row; no new cell is
                        // created under it.
                        if (item.RowIndex + item.RowSpan > index)
                        {
                            item.RowSpan++;
                        }
                    }
                    else if (item.RowIndex == index)
                    {
                        // The cell moves down, and one default cell is added for each column it
                        // spans. A cell at column 2 with ColumeSpan 2 yields new cells at columns
                        // 2 and 3 in the inserted row, so the new row has no gaps beside spans
                        // that already exist.
                        item.RowIndex++;
                        //新增
                        //同行的要对齐
                        for (int j = 0; j < item.ColumeSpan; j++)
                        {
                            Items.Add(TableItem.DefaultTableItem(item.ColumeIndex + j, index, type));
                        }
                    }
                    else if (item.RowIndex > index)
                    {
                        item.RowIndex++;
                    }
                }
            }

            // Reassigning a copy raises the Rows change. Reassigning Type recolours every cell, so
            // under GradNormal the grey header moves to whatever row is now first.
            Rows = Rows.ToList();
            Type = type;
        }

        /// <summary>
        /// Mirrors InsertNewRow along columns. Index 0 changes no star sizes, and Type is not
        /// reapplied because backgrounds depend only on the row.
        /// </summary>
        public void InsertNewColume(int index)
        {
            if (index < 0)
            {
                return;
            }

            if (index >= Columes.Count)
            {
                //在最后加
                index = Columes.Count;
                Columes.Add(new TableColume());
                for (int i = 0; i < Rows.Count; i++)
                {
                    Items.Add(TableItem.DefaultTableItem( index, i,type));
                }
            }
            else if (index == 0)
            {
                //在第一个表格前加
                foreach (TableItem item in Items)
                {
                    item.ColumeIndex++;
                }
                Columes.Insert(0, new TableColume());
                for (int i = 0; i < Rows.Count; i++)
                {
                    Items.Add(TableItem.DefaultTableItem(0, i, type));
                }
            }
            else
            {
                //插入
                Columes.Insert(index, new TableColume());
                // length is fixed before the loop for the same reason as in InsertNewRow: cells
                // appended in the loop have ColumeIndex == index.
                for (int i = 0, length = Items.Count; i < length; i++)
                {
                    TableItem item = Items[i];
                    if (item.ColumeIndex < index)
                    {
                        // A cell at column 0 with ColumeSpan 3 covers columns 0–2; inserting at 1
                        // widens it to span 4 across the new column.
                        if (item.ColumeIndex + item.ColumeSpan > index)
                        {
                            item.ColumeSpan++;
                        }
                    }
                    else if (item.ColumeIndex == index)
                    {
                        // One new cell is added for each row the moved cell spans, so a cell at
                        // row 1 with RowSpan 2 produces new cells at rows 1 and 2 of the inserted
                        // column.
                        item.ColumeIndex++;
                        //新增
                        //同行的要对齐
                        for (int j = 0; j < item.RowSpan; j++)
                        {
                            Items.Add(TableItem.DefaultTableItem( index,item.RowIndex + j, type));
                        }
                    }
                    else if (item.ColumeIndex > index)
                    {
                        item.ColumeIndex++;
                    }
                }
            }
            // Assigning a copy raises the Columes change for bindings.
            Columes = Columes.ToList();
        }

        /// <summary>
        /// Removes row index. The call is refused when only one row remains. An out-of-range index
        /// changes no lists but still raises Rows and reapplies Type.
        /// </summary>
        public void DeleteRow(int index)
        {
            if(Rows.Count==1)
            {
                return;
            }

            if (index >= 0 && index < Rows.Count)
            {
                Rows.RemoveAt(index);

                List<TableItem> removeItems = new List<TableItem>();
                foreach (TableItem item in Items)
                {
                    // A cell at row 1 with RowSpan 3 covers rows 1–3; deleting row 2 shrinks it to
                    // span 2, covering rows 1–2 after the rows below shift up.
                    if (item.RowIndex < index)
                    {
                        if (item.RowIndex + item.RowSpan > index)
                        {
                            item.RowSpan--;
                        }
                    }
                    else if (item.RowIndex == index)
                    {
                        // A cell that starts on the deleted row but spans further keeps its
                        // RowIndex and loses one row of span. Row 2 with span 2 becomes row 2 with
                        // span 1, covering the row that moved up from 3.
                        if (item.RowSpan > 1)
                        {
                            item.RowSpan--;
                        }
                        else
                        {
                            removeItems.Add(item);
                        }
                    }
                    else if (item.RowIndex > index)
                    {
                        item.RowIndex--;
                    }
                }

                // Removal waits until after the foreach, because changing Items while enumerating
                // it throws InvalidOperationException.
                foreach (TableItem item in removeItems)
                {
                    Items.Remove(item);
                }
            }

            // Reapplying Type repaints backgrounds for the new row layout, so after deleting row 0
            // the new first row turns grey under GradNormal.
            Rows = Rows.ToList();
            Type = type;
        }
        /// <summary>
        /// Column counterpart of DeleteRow with the same span rules. It does not reapply Type.
        /// </summary>
        public void DeleteColume(int index)
        {
            if (Columes.Count == 1)
            {
                return;
            }
            if (index >= 0 && index < Columes.Count)
            {
                Columes.RemoveAt(index);

                List<TableItem> removeItems = new List<TableItem>();
                foreach (TableItem item in Items)
                {
                    if (item.ColumeIndex < index)
                    {
                        if (item.ColumeIndex + item.ColumeSpan > index)
                        {
                            item.ColumeSpan--;
                        }
                    }
                    else if (item.ColumeIndex == index)
                    {
                        if (item.ColumeSpan > 1)
                        {
                            item.ColumeSpan--;
                        }
                        else
                        {
                            removeItems.Add(item);
                        }
                    }
                    else if(item.ColumeIndex>index)
                    {
                        item.ColumeIndex--;
                    }
                }

                foreach (TableItem item in removeItems)
                {
                    Items.Remove(item);
                }
            }
            Columes = Columes.ToList();
        }

        /// <summary>
        /// Builds a columeCount × rowCount grid of default cells in column-major order, adding each
        /// row only during the first column's pass so it is created once. The new instance's type
        /// field is still its default value when cells are created. Both counts must be at least 1;
        /// otherwise Rows stays empty and Rows[0] throws ArgumentOutOfRangeException.
        /// </summary>
        public static GridTableExtStyle DefaultGridTableExtStyle(int columeCount,int rowCount)
        {
            GridTableExtStyle gridTableExtStyle = new GridTableExtStyle();
            for (int i = 0; i < columeCount; i++)
            {
                gridTableExtStyle.Columes.Add(new TableColume());
                for (int j = 0; j < rowCount; j++)
                {
                    if(i==0)
                    {
                        gridTableExtStyle.Rows.Add(new TableRow());
                    }
                    gridTableExtStyle.Items.Add(TableItem.DefaultTableItem(i, j, gridTableExtStyle.type));
                }
            }
            gridTableExtStyle.Rows[0].Star = HeaderStar;
            return gridTableExtStyle;
        }


    }

    /// <summary>
    /// Column width as a star value; StarString appends "*" (1.5 gives "1.5*"), and the Star setter
    /// raises both names so bindings to either update.
    /// </summary>
    public class TableColume : BaseModel
    {
        private double star = 1;

        public TableColume()
        {
        }

        public double Star
        {
            get { return star; }
            set
            {
                star = value;
                RaisePropertyChanged("Star");
                RaisePropertyChanged("StarString");
            }
        }

        public string StarString
        {
            get { return star + "*"; }
        }
    }

    /// <summary>
    /// Row height counterpart of TableColume, with the same Star and StarString behaviour.
    /// </summary>
    public class TableRow : BaseModel
    {
        private double star = 1;



        public TableRow()
        {
        }
        public double Star
        {
            get { return star; }
            set
            {
                star = value;
                RaisePropertyChanged("Star");
                RaisePropertyChanged("StarString");
            }
        }
        public string StarString
        {
            get { return star + "*"; }
        }

     
    }

    /// <summary>
    /// One table cell, anchored at RowIndex/ColumeIndex and covering RowSpan × ColumeSpan slots.
    /// Its text style lives in TextRange, and its displayed fill is picked between SystemBackground
    /// and the TextRange fill colour.
    /// </summary>
    public class TableItem : BaseModel
    {
        private TextRange textRange = new TextRange();
        private int rowIndex;
        /// <summary>
        /// Spans start at 1, so a new cell covers exactly its own slot.
        /// </summary>
        private int rowSpan=1;
        private int columeIndex;
        private int columeSpan = 1;
        //系统填充色
        private string systemBackground = "#ffffff";

        private int selectState;

        public TextRange TextRange
        {
            get { return textRange; }
            set
            {
                textRange = value;
                RaisePropertyChanged("TextRange");
            }
        }

        /// <summary>
        /// LastRowIndex depends on this value, so the setter raises it too; the span and column
        /// setters below follow the same pattern.
        /// </summary>
        public int RowIndex
        {
            get { return rowIndex; }
            set
            {
                rowIndex = value;
                RaisePropertyChanged("RowIndex");
                RaisePropertyChanged("LastRowIndex");
            }
        }
        public int RowSpan
        {
            get { return rowSpan; }
            set
            {
                rowSpan = value;
                RaisePropertyChanged("RowSpan");
                RaisePropertyChanged("LastRowIndex");
            }
        }

        public int ColumeIndex
        {
            get { return columeIndex; }
            set
            {
                columeIndex = value;
                RaisePropertyChanged("ColumeIndex");
                RaisePropertyChanged("LastColumeIndex");
            }
        }
        public int ColumeSpan
        {
            get { return columeSpan; }
            set
            {
                columeSpan = value;
                RaisePropertyChanged("ColumeSpan");
                RaisePropertyChanged("LastColumeIndex");
            }
        }

        /// <summary>
        /// 所占的最后一行、最后一列（拖动下边线、右边线时改变它的高、宽）
        /// </summary>
        [JsonIgnore]
        public int LastRowIndex
        {
            // RowIndex 2 with RowSpan 3 gives 4, the last row the cell covers.
            get { return rowIndex + rowSpan - 1; }
        }
        [JsonIgnore]
        public int LastColumeIndex
        {
            get { return columeIndex + columeSpan - 1; }
        }

        [JsonIgnore]
        public string Background
        {
            get
            {
                // A 9-character "#aarrggbb" fill whose alpha is 00 counts as transparent and falls
                // back to the system colour. The default "#00ffffff" returns SystemBackground,
                // while "#ffff0000" returns itself. Any other length, such as "#ff0000", is
                // treated as custom.
                if (TextRange.TextFillColor.Length == 9 && TextRange.TextFillColor.IndexOf("#00") == 0)
                {
                    //使用系统底色
                    return systemBackground;
                }
                else
                {
                    //使用自定义底色
                    return TextRange.TextFillColor;
                }
            }
        }
        /// <summary>
        /// 只控制自定义底色
        /// </summary>
        public string CustomBackground
        {
            get
            {
                return textRange.TextFillColor;
            }
            set
            {
                // Writes straight into the current TextRange and raises Background, since the
                // displayed fill depends on this value.
                textRange.TextFillColor = value;
                RaisePropertyChanged("CustomBackground");
                RaisePropertyChanged("Background");
            }
        }
        public string SystemBackground
        {
            get
            {
                return systemBackground;
            }
            set
            {
                systemBackground = value;
                RaisePropertyChanged("SystemBackground");
                RaisePropertyChanged("Background");
            }
        }

        [JsonIgnore]
        public int SelectState
        {
            get { return selectState; }
            set
            {
                selectState = value;
                RaisePropertyChanged("SelectState");
            }
        }


        /// <summary>
        /// New cells have their backgrounds written to the field directly, because nothing is bound
        /// to them yet. Row 0 is grey under GradNormal, and header text is bold.
        /// </summary>
        public static TableItem DefaultTableItem(int cindex, int rindex,GridTableType type)
        {
            TableItem tableItem = new TableItem();
            tableItem.ColumeIndex = cindex;
            tableItem.RowIndex = rindex;
            if (type == GridTableType.GradNormal)
            {
                if (rindex == 0)
                {
                    tableItem.systemBackground = "#e6e6e6";
                }
                else
                {
                    tableItem.systemBackground = "#ffffff";
                }
            }
            else if (type == GridTableType.White)
            {
                tableItem.systemBackground = "#ffffff";
            }
            // Both branches set size 25; the only difference for row 0 is Bold.
            if(rindex==0)
            {
                tableItem.textRange.FontSize = 25;
                tableItem.textRange.Bold = true;
            }
            else
            {
                tableItem.textRange.FontSize = 25;
            }
            
            return tableItem;
        }
    }
}
