/*
 * Builds a DrawingML table row. Cells are created through AddCell and kept in order, and Serialize
 * appends each cell's element to one TableRow and sets its height.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace evrilix.ListLabel.Export.PowerPoint
{
    public class PowerPointRow : IPowerPointObject
    {
        TableRow _row;
        Collection<PowerPointCell> _cells;

        public double RowHeight { get; set; }

        public PowerPointRow()
        {
            _row = new TableRow();
            _cells = new Collection<PowerPointCell>();
            this.RowHeight = 0;
        }

        public OpenXmlElement Serialize()
        {
            int i = 0;
            foreach (PowerPointCell cell in _cells)
            {
                i++;
                _row.Append(cell.Serialize());
            }
            // Convert.ToInt32 rounds half to even, so a RowHeight of 2.5 gives 2 and 3.5 gives 4.
            _row.Height = Convert.ToInt32(this.RowHeight);
            return _row;
        }
        public PowerPointCell AddCell()
        {
            PowerPointCell cell = new PowerPointCell();
            _cells.Add(cell);
            return cell;
        }
    }
}
