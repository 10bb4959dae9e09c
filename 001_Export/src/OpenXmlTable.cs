/*
 * Builds a WordprocessingML table in memory and writes it into an Open XML document. OpenXmlTable
 * owns a list of OpenXmlRow objects, and each row owns OpenXmlCell objects. Each cell holds helper
 * objects for borders, width, shading and margins. Callers build the structure with AddRow,
 * AddCell and AddObject, set widths, spans and colours, and then call Serialize on the table once.
 * The table's Serialize calls each row's Serialize, which calls each cell's Serialize, and each
 * cell in turn asks its helpers to append their elements into the cell's TableCellProperties.
 * Widths and margins are given in millimetres and converted to dxa through UnitConverter; grid
 * column and row height values are passed through without that conversion.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections.ObjectModel;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export
{
    /// <summary>
    /// Collects the rows, table-level properties and column grid, and only turns them into OpenXml
    /// elements when Serialize runs.
    /// </summary>
    public sealed class OpenXmlTable : IOpenXmlObject
    {
        private Table _table;
        private Collection<OpenXmlRow> _rows;
        /// <summary>
        /// Holds the number of rows added so far, which is exposed as CurrentRow.
        /// </summary>
        private long _rowCount;
        private TableProperties _tableProperties;
        private PropertyTableWidth _tableWidth;
        private TableGrid _tableGrid;

        public Collection<OpenXmlRow> Rows { get { return _rows; } }
        public uint PageNumber { get; set; }
        public long CurrentRow { get { return _rowCount; } }
        public string ReportContainerId { get; set; }
        public PropertyTableWidth TableWidth { get { return _tableWidth; } set { _tableWidth = value; } }
        public OpenXmlTable()
        {
            _table = new Table();
            _rows = new Collection<OpenXmlRow>();
            _tableWidth = new PropertyTableWidth();
            _tableProperties = new TableProperties();
            _tableGrid = new TableGrid();
        }

        public void Serialize(DocumentFormat.OpenXml.OpenXmlElement element)
        {
            // Table properties are appended first, then the grid, then the rows, following the
            // element order that WordprocessingML requires inside a table.
            if(_tableProperties != null)
            {
                if (_tableWidth != null)
                {
                    _tableWidth.Serialize(_tableProperties);
                }
                // Sets the table indent and the default left and right cell margins to 0 dxa so
                // that cells start flush with the table edge; PropertyCellMargin on each cell can
                // still set its own margins.
                _tableProperties.Append(new TableIndentation() { Width = 0, Type = TableWidthUnitValues.Dxa });

                TableCellMarginDefault tableCellMarginDefault = new TableCellMarginDefault(
                    new TableCellLeftMargin() { Width = 0, Type = TableWidthValues.Dxa },
                    new TableCellRightMargin() { Width = 0, Type = TableWidthValues.Dxa });

                _tableProperties.Append(tableCellMarginDefault);
                _table.Append(_tableProperties);
            }
            // The grid is appended even when SetGridList was never called; in that case it has no
            // columns.
            _table.Append(_tableGrid);
            foreach (OpenXmlRow row in _rows)
            {
                // Each row appends its own TableRow into this table, so rows come out in the order
                // AddRow created them.
                row.Serialize(_table);
            }
            element.Append(_table);
        }

        /// <summary>
        /// Turns a sorted list of column boundary positions into grid columns, one per consecutive
        /// pair. The width is the difference between the two values. For example, [0, 1500, 4000]
        /// gives columns of width 1500 and 2500. A list of n values yields at most n-1 columns, and
        /// a list with one value or no values adds none. The widths are written as given, with no
        /// millimetre conversion.
        /// </summary>
        public void SetGridList(List<double> gridList)
        {
            List<double>.Enumerator gridListEnumerator = gridList.GetEnumerator();
            // Moves to the first element so that Current holds the start of the first pair. If the
            // list is empty, the loop below does not run.
            gridListEnumerator.MoveNext();

            int count = gridList.Count;
            for (int i = 0; i < count; i++)
            {
                double gridListStart = gridListEnumerator.Current;
                // Stops once there is no next value to pair with the current start, so the last
                // boundary never opens a column of its own.
                if (!gridListEnumerator.MoveNext())
                {
                    break;
                }
                double gridListEnd = gridListEnumerator.Current;
                double gridListDifference = gridListEnd - gridListStart;
                if (gridListDifference <= 0)
                {
                    gridListDifference = 100;
                }
                // Only pairs that strictly increase produce a column; equal or descending
                // neighbours are skipped.
                if (gridListEnd > gridListStart)
                {
                    GridColumn gridColumn = new GridColumn()
                    {
                        Width = Convert.ToInt64(gridListDifference).ToString()
                    };
                    _tableGrid.Append(gridColumn);
                }
            }
        }
        public OpenXmlRow AddRow()
        {
            OpenXmlRow row = new OpenXmlRow();
            _rows.Add(row);
            // Increment returns the new value, so after k calls the counter equals k and matches
            // Rows.Count.
            this._rowCount = System.Threading.Interlocked.Increment(ref this._rowCount);
            return row;
        }
    }

    /// <summary>
    /// Represents one table row; its cells are added through AddCell and written out in the order
    /// they were added.
    /// </summary>
    public sealed class OpenXmlRow : IOpenXmlObject
    {
        private TableRow _row;
        private Collection<OpenXmlCell> _cells;
        public double RowHeight { get; set; }
        public uint PageNumber { get; set; }

        /// <summary>
        /// Defaults to AtLeast in the constructor, so a set RowHeight acts as a minimum and the row
        /// can still grow to fit its content.
        /// </summary>
        public HeightRuleValues HeightRuleValues { get; set; }

        public OpenXmlRow()
        {
            RowHeight = 0;
            _row = new TableRow();
            _cells = new Collection<OpenXmlCell>();
            HeightRuleValues = HeightRuleValues.AtLeast;
        }

        public void Serialize(DocumentFormat.OpenXml.OpenXmlElement element)
        {
            // A height of 0 or less writes no row properties, so the row's height follows its
            // content.
            if (RowHeight > 0)
            {
                TableRowProperties trProp = new TableRowProperties();
                TableRowHeight tabRowHeight = new TableRowHeight()
                {
                    Val = DocumentFormat.OpenXml.UInt32Value.FromUInt32(Convert.ToUInt32(RowHeight)),
                    HeightType = HeightRuleValues
                };
                trProp.Append(tabRowHeight);
                _row.Append(trProp);
            }

            foreach (OpenXmlCell cell in _cells)
            {
                cell.Serialize(_row);
            }
            element.Append(_row);
        }

        public OpenXmlCell AddCell()
        {
            OpenXmlCell cell = new OpenXmlCell();
            _cells.Add(cell);
            return cell;
        }
    }

    public sealed class PropertyTableWidth : IOpenXmlObject
    {
        private double _tableWidth;
        public double TableWidth
        {
            get { return _tableWidth; }
            set { _tableWidth = value; }
        }
        public uint PageNumber { get; set; }
        public PropertyTableWidth()
        {
        }

        public void Serialize(DocumentFormat.OpenXml.OpenXmlElement element)
        {
            TableWidth tableWidth = new TableWidth()
            {
                Type = _tableWidth == 0 ? TableWidthUnitValues.Auto : TableWidthUnitValues.Dxa,
                Width = StringValue.FromString(UnitConverter.RoundValueAndSetCorrectDecimalDelimiter(UnitConverter.MillimeterToDxa(_tableWidth)))
            };

            element.Append(tableWidth);
        }
    }

    /// <summary>
    /// Wraps a TableCell and the settings that end up in its TableCellProperties. Content is added
    /// through AddObject, and formatting is applied only when Serialize runs.
    /// </summary>
    public sealed class OpenXmlCell : IOpenXmlObject
    {
        private TableCell _cell;
        private OpenXmlTableCellBorders _cellBorders;
        private TableCellProperties _cellProperties;
        private PropertyCellWidth _cellWidth;
        private PropertyCellColor _cellColor;
        private PropertyCellMargin _cellMargin;
        private VerticalMerge _verticalMerge;

        public uint PageNumber { get; set; }
        public OpenXmlTableCellBorders CellBorders { get { return _cellBorders; } set { _cellBorders = value; } }
        public PropertyCellColor CellColor { get { return _cellColor; } set { _cellColor = value; } }
        public PropertyCellWidth CellWidth { get { return _cellWidth; } }
        public PropertyCellMargin CellMargin { get { return _cellMargin; } }
        public TableCell TableCell { get { return _cell; } set { _cell = value; } }
        public TableCellProperties TableCellProperties { get { return _cellProperties; } set { _cellProperties = value; } }
        public int GridSpan { get; set; }
        public bool HorizontalMerge { get; set; }
        public int RowSpan { get; set; }
        public bool VerticalMerge { get; set; }

        public OpenXmlCell()
        {
            _cell = new TableCell();
            _cellProperties = new TableCellProperties();
            // Each new cell starts with a single black border of size 1 on all four sides; callers
            // replace or edit CellBorders to change this.
            _cellBorders = new OpenXmlTableCellBorders(HexColor.Black, BorderValues.Single, 1);
            _cellWidth = new PropertyCellWidth();
            _cellColor = new PropertyCellColor();
            _cellMargin = new PropertyCellMargin();
        }
        public void Serialize(DocumentFormat.OpenXml.OpenXmlElement element)
        {
            // Each helper appends its own child element into the same TableCellProperties, so the
            // order of these calls sets the order of the properties.
            if (_cellBorders != null)
            {
                _cellBorders.Serialize(_cellProperties);
            }
            if (_cellWidth != null)
            {
                _cellWidth.Serialize(_cellProperties);
            }
            if (_cellColor != null)
            {
                _cellColor.Serialize(_cellProperties);
            }
            if (_cellMargin != null)
            {
                _cellMargin.Serialize(_cellProperties);
            }

            // A span of 0 or 1 writes no GridSpan, so the cell covers one grid column.
            if (GridSpan > 1)
            {
                _cellProperties.GridSpan = new GridSpan() { Val = GridSpan };
            }
            // A RowSpan above 1 marks this cell as the start of a vertical merge and takes
            // priority over the VerticalMerge flag. The cells below it set VerticalMerge to
            // continue the merge.
            if (RowSpan > 1)
            {
                _verticalMerge = new VerticalMerge() { Val = MergedCellValues.Restart };
            }
            else if (VerticalMerge)
            {
                _verticalMerge = new VerticalMerge() { Val = MergedCellValues.Continue };
            }
            if(_verticalMerge != null)
            {
                // Vertical centring is added only to cells that take part in a vertical merge.
                TableCellVerticalAlignment tableCellVerticalAlignment = new TableCellVerticalAlignment() { Val = TableVerticalAlignmentValues.Center };
                _cellProperties.Append(tableCellVerticalAlignment);
                _cellProperties.Append(_verticalMerge);
            }

            if (_cellProperties != null)
            {
                // Assigned through the typed property instead of Append, so the OpenXml SDK places
                // the properties in their schema position ahead of content already added with
                // AddObject.
                _cell.TableCellProperties = _cellProperties;
            }

            element.Append(_cell);
        }

        /// <summary>
        /// Appends content, such as a paragraph, directly to the underlying TableCell.
        /// </summary>
        public void AddObject(DocumentFormat.OpenXml.OpenXmlElement element)
        {
            _cell.Append(element);
        }
    }

    /// <summary>
    /// Holds the four side borders of a cell and writes them as one TableCellBorders element.
    /// </summary>
    public sealed class OpenXmlTableCellBorders : IOpenXmlObject
    {
        private TableCellBorders _tableCellBorders;
        private Border _borderLeft;
        private Border _borderBottom;
        private Border _borderRight;
        private Border _borderTop;

        public Border BorderLeft { get { return _borderLeft; } set { _borderLeft = value; } }
        public Border BorderRight { get { return _borderRight; } set { _borderRight = value; } }
        public Border BorderTop { get { return _borderTop; } set { _borderTop = value; } }
        public Border BorderBottom { get { return _borderBottom; } set { _borderBottom = value; } }
        public uint PageNumber { get; set; }
        /// <summary>
        /// Creates a separate Border for each side from the same colour, style and size, so each
        /// side can later be changed on its own.
        /// </summary>
        public OpenXmlTableCellBorders(HexColor borderColor, BorderValues borderType, uint size)
        {
            _borderLeft = new Border(borderColor, borderType, size);
            _borderBottom = new Border(borderColor, borderType, size);
            _borderRight = new Border(borderColor, borderType, size);
            _borderTop = new Border(borderColor, borderType, size);
        }

        public void Serialize(DocumentFormat.OpenXml.OpenXmlElement element)
        {
            _tableCellBorders = new TableCellBorders()
            {
                LeftBorder = new LeftBorder()
                {
                    Val = _borderLeft.Type,
                    Color = _borderLeft.Color.ToString(false),
                    Size = _borderLeft.Size
                },
                RightBorder = new RightBorder()
                {
                    Val = _borderRight.Type,
                    Color = _borderRight.Color.ToString(false),
                    Size = _borderRight.Size
                },
                TopBorder = new TopBorder()
                {
                    Val = _borderTop.Type,
                    Color = _borderTop.Color.ToString(false),
                    Size = _borderTop.Size
                },
                BottomBorder = new BottomBorder()
                {
                    Val = _borderBottom.Type,
                    Color = _borderBottom.Color.ToString(false),
                    Size = _borderBottom.Size
                }
            };

            element.Append(_tableCellBorders);
        }
    }

    /// <summary>
    /// Writes a cell's width; a width of 0 is written with the Auto type, and any other value is
    /// converted from millimetres to dxa.
    /// </summary>
    public sealed class PropertyCellWidth : IOpenXmlObject
    {
        private double _cellWidth;
        public double CellWidth
        {
            get { return _cellWidth;  }
            set { _cellWidth = value; }
        }
        public uint PageNumber { get; set;}
        public PropertyCellWidth()
        {
        }

        public void Serialize(DocumentFormat.OpenXml.OpenXmlElement element)
        {
            TableCellWidth from = new TableCellWidth()
            {
                Type = _cellWidth == 0 ? TableWidthUnitValues.Auto : TableWidthUnitValues.Dxa,
                Width = StringValue.FromString(
                UnitConverter.RoundValueAndSetCorrectDecimalDelimiter(UnitConverter.MillimeterToDxa(_cellWidth)))
            };
            element.Append(from);
        }

    }

    public sealed class PropertyCellColor : IOpenXmlObject
    {
        private HexColor _color;

        public uint PageNumber { get; set; }
        public HexColor Color { get { return _color; } set { _color = value; } }

        public PropertyCellColor()
        {
        }

        /// <summary>
        /// Writes nothing when no colour is set, so the cell keeps its default background.
        /// </summary>
        public void Serialize(DocumentFormat.OpenXml.OpenXmlElement element)
        {
            if (_color!=null)
            {
                // The Clear pattern with the colour as Fill produces a solid background in that
                // colour.
                Shading shading = new Shading() { Val = ShadingPatternValues.Clear, Color = "auto", Fill = _color.ToString(false) };
                element.Append(shading);
            }
        }
    }

    /// <summary>
    /// Stores four cell margins in millimetres; all of them are 0 until Set or the MarginTop and
    /// MarginBottom setters change them.
    /// </summary>
    public sealed class PropertyCellMargin : IOpenXmlObject
    {
        private double _marginLeft;
        private double _marginBottom;
        private double _marginRight;
        private double _marginTop;

        public uint PageNumber { get; set; }
        public PropertyCellMargin()
        {
        }

        public void Set(double marginLeft, double marginBottom, double marginRight, double marginTop)
        {
            _marginLeft = marginLeft;
            _marginBottom = marginBottom;
            _marginRight = marginRight;
            _marginTop = marginTop;
        }


        public void Serialize(DocumentFormat.OpenXml.OpenXmlElement element)
        {
            // Every side is always written, so margins left at 0 produce explicit zero margins on
            // this cell.
            TableCellMargin tableCellMargin = new TableCellMargin();
            TopMargin topMargin = new TopMargin()
            {
                Width = StringValue.FromString(UnitConverter.RoundValueAndSetCorrectDecimalDelimiter(UnitConverter.MillimeterToDxa(_marginTop))),
                Type = TableWidthUnitValues.Dxa
            };

            LeftMargin leftMargin = new LeftMargin()
            {
                Width = StringValue.FromString(UnitConverter.RoundValueAndSetCorrectDecimalDelimiter(UnitConverter.MillimeterToDxa(_marginLeft))),
                Type = TableWidthUnitValues.Dxa
            };

            BottomMargin bottomMargin = new BottomMargin()
            {
                Width = StringValue.FromString(UnitConverter.RoundValueAndSetCorrectDecimalDelimiter(UnitConverter.MillimeterToDxa(_marginBottom))),
                Type = TableWidthUnitValues.Dxa
            };

            RightMargin rightMargin = new RightMargin()
            {
                Width = StringValue.FromString(UnitConverter.RoundValueAndSetCorrectDecimalDelimiter(UnitConverter.MillimeterToDxa(_marginRight))),
                Type = TableWidthUnitValues.Dxa
            };

            tableCellMargin.Append(topMargin);
            tableCellMargin.Append(leftMargin);
            tableCellMargin.Append(bottomMargin);
            tableCellMargin.Append(rightMargin);

            element.Append(tableCellMargin);
        }

        public double MarginTop
        {
            get { return _marginTop; }
            set { _marginTop = value; }
        }

        public double MarginBottom
        {
            get { return _marginBottom; }
            set { _marginBottom = value; }
        }

    }
}
