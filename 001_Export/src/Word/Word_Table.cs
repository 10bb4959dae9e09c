/*
 * Builds one Word table that is placed inside the text box of a parent WordTextArea.
 * GenerateObject has to run first: it asks the parent area for a shape and its TextBoxContent, and
 * Serialize does nothing until that content is set. Rows are collected through AddRow, and column
 * widths through ClearGridList followed by SetGridList. Serialize then appends the table
 * properties, the grid and each row's element to the table, and the table to the text box content.
 * It skips elements that are already present, so calling it again adds no duplicates.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2010.Word.DrawingShape;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace evrilix.ListLabel.Export.Word
{
    public class WordTable : WordObject
    {
        private Table _table;
        private Collection<WordTableRow> _rows;
        private TableProperties _properties;
        private long _rowCount;
        private PropertyTableWidth _tableWidth;
        private TableGrid _tableGrid;
        /// <summary>
        /// Set from the second ClearGridList call on, and it makes Serialize start over with a
        /// fresh table.
        /// </summary>
        private TableGrid _oldTableGrid;
        private WordTextArea _parentTextArea;
        private TextBoxContent _parentTextAreaContent;
        private WordprocessingShape _parentShape;
        /// <summary>
        /// The list passed to the latest SetGridList, kept so that IsSameGridList can compare
        /// against it by reference.
        /// </summary>
        private List<double> _lastGridList;

        public Collection<WordTableRow> Rows
        {
            get
            {
                return this._rows;
            }
        }

        public TableProperties Properties
        {
            get
            {
                return this._properties;
            }
        }

        public long CurrentRow
        {
            get
            {
                return this._rowCount;
            }
        }

        public string ReportContainerId { get; set; }

        public PropertyTableWidth TableWidth
        {
            get
            {
                return _tableWidth;
            }
            set
            {
                this._tableWidth = value;
            }
        }

        public WordTextArea ParentTextArea
        {
            get
            {
                return _parentTextArea;
            }
            set
            {
                this._parentTextArea = value;
            }
        }

        public bool GridSet { get; set; }

        public int GridListCount { get; set; }

        public WordTable()
        {
            this._table = new Table();
            this._rows = new Collection<WordTableRow>();
            this._properties = new TableProperties();
            this._tableWidth = new PropertyTableWidth();
            this.GridSet = false;
        }


        public WordTableRow AddRow()
        {
            WordTableRow row = new WordTableRow();
            this._rows.Add(row);
            // Interlocked.Increment already stores the new value, so the assignment only writes it
            // again; CurrentRow equals the number of rows added.
            this._rowCount = Interlocked.Increment(ref this._rowCount);
            return row;
        }

        /// <summary>
        /// Must run before SetGridList, because it creates the grid that SetGridList appends
        /// columns to.
        /// </summary>
        public void ClearGridList()
        {
            if (this._tableGrid != null)
            {
                this._oldTableGrid = this._tableGrid;
            }
            this._tableGrid = new TableGrid();
            this._lastGridList = null;
        }

        /// <summary>
        /// Compares by reference, so a different list holding equal values returns false; it also
        /// returns false after ClearGridList until SetGridList runs again.
        /// </summary>
        public bool IsSameGridList(List<double> gridList)
        {
            if (this._lastGridList == null)
            {
                return false;
            }
            return ReferenceEquals(this._lastGridList, gridList);
        }

        /// <summary>
        /// The list holds column boundaries, and each neighbouring pair gives one column. Example:
        /// boundaries 0, 50, 1000 and 1000 give a width of 50, raised to the minimum of 100, then
        /// 950; the last pair is skipped because the two values are equal. An empty list or a list
        /// with one entry adds no column.
        /// </summary>
        public void SetGridList(List<double> gridList)
        {
            List<double>.Enumerator gridListEnumerator = gridList.GetEnumerator();
            gridListEnumerator.MoveNext();
            // Counts boundaries, not columns; n boundaries produce at most n-1 columns.
            GridListCount = gridList.Count;
            for (int i = 0; i < GridListCount; i++)
            {
                double before = gridListEnumerator.Current;
                if (!gridListEnumerator.MoveNext())
                    break;
                double after = gridListEnumerator.Current;
                double colSize = after - before;
                if (colSize <= 100.0)
                {
                    colSize = 100.0;
                }
                // Width is raised to 100 before this test, so the test uses the raw boundaries to
                // drop empty or backwards spans.
                if (after > before)
                {
                    GridColumn gridColumn = new GridColumn() { Width = Convert.ToInt64(UnitConverter.RoundValueAndSetCorrectDecimalDelimiter(colSize)).ToString() };
                    _tableGrid.Append(gridColumn);
                }
            }

            this._lastGridList = gridList;
            GridSet = true;
        }

        public void Serialize()
        {
            if (this._parentTextAreaContent != null)
            {
                // After a grid reset, the table and its properties are rebuilt, so the new grid
                // and the rows are appended to a fresh element.
                if (this._oldTableGrid != null)
                {
                    this._table = new Table();
                    this._properties = new TableProperties();
                }
                if (this._properties != null)
                {
                    // KEEP THIS ORDER!
                    #region Default_for_Table
                    if (this._properties.ChildElements.Count == 0)
                    {
                        // Open XML expects tblInd, then tblLayout, then tblCellMar inside table
                        // properties, and the properties, then the grid, then the rows inside a
                        // table.
                        this._properties.Append(new TableIndentation() { Width = 0, Type = TableWidthUnitValues.Dxa });
                        this._properties.Append(new TableLayout() { Type = TableLayoutValues.Fixed });

                        TableCellMarginDefault tableCellMarginDefault4 = new TableCellMarginDefault();
                        TableCellLeftMargin tableCellLeftMargin6 = new TableCellLeftMargin() { Width = (short)0, Type = TableWidthValues.Dxa };
                        TableCellRightMargin tableCellRightMargin6 = new TableCellRightMargin() { Width = (short)0, Type = TableWidthValues.Dxa };

                        tableCellMarginDefault4.Append(tableCellLeftMargin6);
                        tableCellMarginDefault4.Append(tableCellRightMargin6);
                        this._properties.Append(tableCellMarginDefault4);
                        // Defaults are added, and the properties are attached to the table, only
                        // when the properties are still empty.
                        if (!this._table.Contains(this._properties))
                        {
                            this._table.Append(this._properties);
                        }
                    }
                    #endregion Default_for_Table
                }
                
                if (!this._table.Contains(_tableGrid))
                {
                    this._table.Append(this._tableGrid);
                }

                double rowHeights = 0;
                foreach (WordTableRow row in this._rows)
                {
                    rowHeights += row.RowHeight;
                    // A row's Serialize may return null, in which case nothing is appended for it.
                    OpenXmlElement tableRow = row.Serialize();
                    if (tableRow != null && !this._table.Contains(tableRow))
                    {
                        this._table.Append(tableRow);
                    }
                }
                
                if (!this._parentTextAreaContent.Contains(_table))
                {
                    this._parentTextAreaContent.Append(this._table);
                }

            }
        }

        public override OpenXmlElement GenerateObject()
        {
            // Depends on ParentTextArea having been set. Each call produces a new shape and new
            // content, and Serialize writes into the content from the latest call.
            Tuple<WordprocessingShape, TextBoxContent> returnValue = this._parentTextArea.GenerateTableContent();
            this._parentTextAreaContent = returnValue.Item2;
            this._parentShape = returnValue.Item1;
            return returnValue.Item1;
        }

        public OpenXmlElement SerializeTextBox()
        {
            return GenerateObject();
        }
    }
}
