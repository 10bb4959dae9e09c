using System;
using System.Collections.ObjectModel;
using evrilix.ListLabel.Export.Word.Properties;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.Word
{
    /// <summary>
    /// Represents a block (row) in a Wordprocessing table
    /// </summary>
    public class WordTableRow : IWordProperty
    {
        /// <summary>
        /// A single TableRow is reused, so everything appended to it stays there across calls.
        /// </summary>
        private readonly TableRow _row;
        private readonly Collection<WordTableCell> _cells;
        private bool _rowWritten;

        /// <summary>
        /// Gets or sets the row height
        /// </summary>
        public double RowHeight { get; set; }

        /// <summary>
        /// Gets or sets the height rule of the TableRow
        /// </summary>
        public HeightRuleValues HeightRuleValues { get; set; }

        /// <summary>
        /// Initializes an instance of WordTableRow
        /// </summary>
        public WordTableRow()
        {
            this.RowHeight = 0;
            this._row = new TableRow();
            this._cells = new Collection<WordTableCell>();
            this.HeightRuleValues = HeightRuleValues.AtLeast;
            this._rowWritten = false;
        }

        /// <summary>
        /// Adds a new cell to this row
        /// </summary>
        /// <returns>A WordTableCell object</returns>
        public WordTableCell AddCell()
        {
            WordTableCell cell = new WordTableCell(this);

            this._cells.Add(cell);
            return cell;
        }

        /// <summary>
        /// Serializes the WordTableRow as an Open XML element
        /// </summary>
        /// <returns>An OpenXml element</returns>
        public OpenXmlElement Serialize()
        {
            // Only the first call returns the row and every later call returns null. A second pass
            // would otherwise append the row properties and all cells to the same TableRow again.
            if (this._rowWritten == false)
            {
                // A height of 0 or less writes no row properties, so the row is sized from its
                // content.
                if (this.RowHeight > 0)
                {
                    TableRowProperties trProperties = new TableRowProperties();

                    // Millimetres become points and then twips (twentieths of a point). For
                    // example, 10 mm is about 28.35 pt, which is about 567 twips. The default rule
                    // AtLeast lets the row grow beyond this.
                    TableRowHeight trowHeight = new TableRowHeight()
                    {
                        Val = UInt32Value.FromUInt32(Convert.ToUInt32(
                            UnitConverter.PointToTWIPS(
                                UnitConverter.MillimeterToPoint(this.RowHeight)))),
                        HeightType = this.HeightRuleValues
                    };
                    trProperties.Append(trowHeight);
                    // The row properties must come before the cells, so they are appended first.
                    this._row.Append(trProperties);
                }
                // Cells are written in the order AddCell created them. A cell that serializes to
                // null is left out.
                foreach (WordTableCell cell in this._cells)
                {
                    OpenXmlElement e = cell.Serialize();
                    if (e != null)
                    {
                        this._row.Append(e);
                    }
                }

                this._rowWritten = true;
                return this._row;
            }
            return null;
        }
    }
}
