/*
 * Collects one table cell's settings and content, then turns them into a single Open XML
 * TableCell. Callers set width, borders, colour, margins, vertical alignment, span and merge
 * state, and add content elements. Serialize then assembles the cell properties, appends the
 * content and marks the cell as written. After that first successful call, every later call
 * returns null, and a GridSpan of zero or less also yields null, so no cell is emitted for that
 * position.
 */
using System;
using DocumentFormat.OpenXml.Wordprocessing;
using Drawing = DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office.Drawing;
using evrilix.ListLabel.Export.Word.Properties;
using DocumentFormat.OpenXml.Office2010.Word.DrawingShape;
using System.Collections.Generic;

namespace evrilix.ListLabel.Export.Word
{
    public class WordTableCell : IWordProperty
    {
        /// <summary>
        /// None writes no vMerge element, Start writes one with Restart, and Continue writes one
        /// with no value, which Word reads as a continuation of the cell above.
        /// </summary>
        public enum MergeState
        {
            None,
            Start,
            Continue
        }

        public uint PageNumber { get; set; }

        private TableCell _cell;
        private WordPropertyBorders _cellBorders;

        public WordPropertyBorders CellBorders
        {
            get
            {
                return _cellBorders;
            }
            set
            {
                this._cellBorders = value;
            }
        }

        private TableCellProperties _cellProperties;
        private WordPropertyCellWidth _cellWidth;
        private WordPropertyCellColor _cellColor;

        public WordPropertyCellColor CellColor
        {
            get
            {
                return _cellColor;
            }
            set
            {
                this._cellColor = value;
            }
        }
        private WordPropertyCellMargin _cellMargin;
        private WordPropertyCellVerticalAlignment _cellVerticalAlignment;
        private List<OpenXmlElement> _elements;
        /// <summary>
        /// Guards against appending the properties and content a second time into the same
        /// TableCell.
        /// </summary>
        private bool _cellWritten;
        private WordTableRow _parentRow;

        public WordPropertyCellWidth CellWidth { get { return _cellWidth; } }
        public WordPropertyCellMargin CellMargin { get { return _cellMargin; } }

        public WordPropertyCellVerticalAlignment VerticalAlignment
        {
            get
            {
                return _cellVerticalAlignment;
            }
            set
            {
                this._cellVerticalAlignment = value;
            }
        }

        public TableCell TableCell
        {
            get
            {
                return this._cell;
            }
            set
            {
                this._cell = value;
            }
        }

        public TableCellProperties TableCellProperties
        {
            get
            {
                return _cellProperties;
            }
            set
            {
                this._cellProperties = value;
            }
        }

        public int GridSpan { get; set; }

        public int RowSpan { get; set; }

        public MergeState VerticalMerge { get; set; }

        public WordTableRow ParentRow { get { return _parentRow; } private set { _parentRow = value; } }

        /// <summary>
        /// The defaults are a single black border of size 1, a span of one column, no vertical
        /// merge and an empty content list.
        /// </summary>
        public WordTableCell(WordTableRow parentRow)
        {
            _cell = new TableCell();
            this._cellProperties = new TableCellProperties();
            this._cellBorders = new WordPropertyBorders(HexColor.Black, BorderValues.Single, 1);
            this._cellWidth = new WordPropertyCellWidth();
            this._cellColor = new WordPropertyCellColor();
            this._cellMargin = new WordPropertyCellMargin();
            this._cellVerticalAlignment = new WordPropertyCellVerticalAlignment();
            this._elements = new List<OpenXmlElement>();
            this._cellWritten = false;
            VerticalMerge = MergeState.None;
            this.ParentRow = parentRow;
            this.GridSpan = 1;

        }

        public void AddObjectToCell(OpenXmlElement element)
        {
            this._elements.Add(element);
        }

        public OpenXmlElement Serialize()
        {
            // A cell that is covered by a span can set GridSpan to 0 so that it produces no
            // element.
            if ((GridSpan > 0) && !_cellWritten)
            {
                if (this._cellWidth != null)
                {
                    this._cellProperties.Append(this._cellWidth.Serialize());
                }
                // Only spans wider than one column are written, because one column is the implied
                // default.
                if (this.GridSpan > 1)
                {
                    GridSpan gridSpan = new GridSpan
                    {
                        Val = this.GridSpan
                    };
                    this._cellProperties.Append(gridSpan);
                }
                if (this._cellBorders != null)
                {
                    this._cellProperties.Append(this._cellBorders.Serialize());
                }
                if (this._cellColor != null)
                {
                    this._cellProperties.Append(this._cellColor.Serialize());
                }
                if (this._cellMargin != null)
                {
                    this._cellProperties.Append(this._cellMargin.Serialize());
                }
                if (VerticalMerge != MergeState.None)
                {
                    VerticalMerge vm = new VerticalMerge();
                    if (VerticalMerge == MergeState.Start)
                    {
                        vm.Val = MergedCellValues.Restart;
                    }
                    _cellProperties.Append(vm);
                }
                // Top alignment is the Word default, so the vAlign element is written only for
                // other values.
                if (_cellVerticalAlignment.AlignmentValue != WordPropertyCellVerticalAlignment.AlignmentValues.Top)
                {
                    this._cellProperties.Append(this._cellVerticalAlignment.Serialize());
                }
                // Elements are appended in the order AddObjectToCell received them.
                for (int i = 0; i < this._elements.Count; i++)
                {
                    this._cell.Append(this._elements[i]);
                }
                if (this._cellProperties != null)
                {
                    // Assigning through the typed property, rather than appending, lets the SDK
                    // put the properties ahead of the content appended above.
                    this._cell.TableCellProperties = this._cellProperties;
                }

                this._cellWritten = true;
                return this._cell;
            }
            return null;
        }
    }
}
