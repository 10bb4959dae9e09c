/*
 * Collects rows and grid columns for a table and serializes them as a graphic frame holding a
 * DrawingML table. Callers add rows through AddRow and fill the grid through SetGridList, then
 * call Serialize. Serialize appends the table properties, the grid and every row's markup to a
 * single Table element kept in a field, and wraps that element in the frame.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Presentation;
using DocumentFormat.OpenXml.Office2010.PowerPoint;
using GraphicFrame = DocumentFormat.OpenXml.Presentation.GraphicFrame;
using NonVisualGraphicFrameProperties = DocumentFormat.OpenXml.Presentation.NonVisualGraphicFrameProperties;
using NonVisualDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualDrawingProperties;
using NonVisualGraphicFrameDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualGraphicFrameDrawingProperties;
using ApplicationNonVisualDrawingProperties = DocumentFormat.OpenXml.Presentation.ApplicationNonVisualDrawingProperties;

namespace evrilix.ListLabel.Export.PowerPoint
{
    public class PowerPointTable : IPowerPointObject
    {
        private Table _table;
        private Collection<PowerPointRow> _rows;
        private long _rowCount;
        private TableProperties _tableProperties;
        private Properties.PowerPointPropertyPosition _position;
        private Dictionary<int, double> _columnWidth;
        private TableGrid _tableGrid;

        public Collection<PowerPointRow> Rows
        {
            get { return _rows; }
        }

        /// <summary>
        /// Counts AddRow calls only; rows added directly to Rows are not counted.
        /// </summary>
        public long CurrentRow
        {
            get { return _rowCount; }
        }

        /// <summary>
        /// Serialize writes this as the frame's placement on the slide.
        /// </summary>
        public Properties.PowerPointPropertyPosition Position
        {
            get
            {
                return _position;
            }
        }

        public Dictionary<int, double> ColumnWidth
        {
            get { return _columnWidth; }
        }

        public PowerPointTable()
        {
            _table = new Table();
            _rows = new Collection<PowerPointRow>();
            _tableProperties = new TableProperties();
            _position = new Properties.PowerPointPropertyPosition();
            _columnWidth = new Dictionary<int, double>();
            _tableGrid = new TableGrid();
        }

        /// <summary>
        /// The frame receives its non-visual properties and its position first, then the graphic,
        /// whose data URI marks the content as a table.
        /// </summary>
        public OpenXmlElement Serialize()
        {
            GraphicFrame graphicFrame = null;

            graphicFrame = new GraphicFrame();
            graphicFrame.Append(GenerateNonVisualGraphicFrameProperties());
            graphicFrame.Append(_position.PresentationSerialize());

            DocumentFormat.OpenXml.Drawing.Graphic graphic = new DocumentFormat.OpenXml.Drawing.Graphic();
            GraphicData graphicData = new GraphicData() { Uri = "http://schemas.openxmlformats.org/drawingml/2006/table" };

            // _tableProperties is assigned only in the constructor, so this branch runs on every
            // call. It attaches a fixed table style id before the properties go into the table.
            if (_tableProperties != null)
            {
                TableStyleId tableStyleId = new TableStyleId();
                tableStyleId.Text = "{2D5ABB26-0587-4C30-8999-92F81FD0307C}";
                _tableProperties.Append(tableStyleId);
                _table.Append(_tableProperties);
            }

            // Table schema order is properties, then grid, then rows, with rows written in the
            // order they were added.
            _table.Append(_tableGrid);

            foreach (PowerPointRow row in _rows)
            {
                _table.Append(row.Serialize());
            }

            graphicData.Append(_table);
            graphic.Append(graphicData);
            graphicFrame.Append(graphic);

            return graphicFrame;
        }

        /// <summary>
        /// Reads gridList as successive column edge positions and turns each consecutive pair into
        /// one column width. For example, [0, 100, 250] gives widths 100 and 150. A pair whose next
        /// value is not greater is skipped, so [0, 100, 100, 300] gives 100 and 200. An empty list
        /// or a single value adds no columns. Each call adds to the existing grid.
        /// </summary>
        public void SetGridList(List<double> gridList)
        {
            List<double>.Enumerator e = gridList.GetEnumerator();
            e.MoveNext();
            int lengthOfLastLoop = gridList.Count;

            for (int i = 0; i < lengthOfLastLoop; i++)
            {
                double current = e.Current;

                // The loop stops at the last value, which has no right neighbour, so n edges yield
                // at most n − 1 columns.
                if (!e.MoveNext()) break;

                double next = e.Current;

                // Convert.ToInt64 rounds a fractional difference to the nearest integer, sending
                // halves to the even value.
                if (next > current)
                {
                    //Need to calculate difference between the current x position and the next (negative widths cause a powerpoint "repair file" error)
                    GridColumn gridColumn = new GridColumn() { Width = System.Convert.ToInt64(next - current) };
                    _tableGrid.Append(gridColumn);
                }
            }
        }

        private NonVisualGraphicFrameProperties GenerateNonVisualGraphicFrameProperties()
        {
            NonVisualGraphicFrameProperties nonVisualGraphicFrameProperties1 = new NonVisualGraphicFrameProperties();
            // The id comes from the shared counter, while every table gets the same name.
            NonVisualDrawingProperties nonVisualDrawingProperties1 = new NonVisualDrawingProperties() { Id = PowerPointShape.NextShapeId(), Name = "Table 2" };
            NonVisualGraphicFrameDrawingProperties nonVisualGraphicFrameDrawingProperties1 = new NonVisualGraphicFrameDrawingProperties();
            GraphicFrameLocks graphicFrameLocks1 = new GraphicFrameLocks() { NoGrouping = true };
            nonVisualGraphicFrameDrawingProperties1.Append(graphicFrameLocks1);

            ApplicationNonVisualDrawingProperties applicationNonVisualDrawingProperties1 = new ApplicationNonVisualDrawingProperties();

            ApplicationNonVisualDrawingPropertiesExtensionList applicationNonVisualDrawingPropertiesExtensionList1 = new ApplicationNonVisualDrawingPropertiesExtensionList();

            ApplicationNonVisualDrawingPropertiesExtension applicationNonVisualDrawingPropertiesExtension1 = new ApplicationNonVisualDrawingPropertiesExtension() { Uri = "{D42A27DB-BD31-4B8C-83A1-F6EECF244321}" };

            ModificationId modificationId1 = new ModificationId() { Val = (UInt32Value)850871827U };

            applicationNonVisualDrawingPropertiesExtension1.Append(modificationId1);

            applicationNonVisualDrawingPropertiesExtensionList1.Append(applicationNonVisualDrawingPropertiesExtension1);

            applicationNonVisualDrawingProperties1.Append(applicationNonVisualDrawingPropertiesExtensionList1);

            nonVisualGraphicFrameProperties1.Append(nonVisualDrawingProperties1);
            nonVisualGraphicFrameProperties1.Append(nonVisualGraphicFrameDrawingProperties1);
            nonVisualGraphicFrameProperties1.Append(applicationNonVisualDrawingProperties1);

            return nonVisualGraphicFrameProperties1;
        }

        /// <summary>
        /// Returns the new row so the caller can fill it.
        /// </summary>
        public PowerPointRow AddRow()
        {
            PowerPointRow row = new PowerPointRow();
            _rows.Add(row);
            // The counter rises by one per call, matching the number of rows this method has
            // added.
            _rowCount = System.Threading.Interlocked.Increment(ref _rowCount);
            return row;
        }
    }
}
