/*
 * Turns a width and height offset into an inset fill rectangle for a stretched image fill.
 */
using Drawing = DocumentFormat.OpenXml.Drawing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.PowerPoint.Properties
{
    public sealed class PowerPointPropertyOffset
    {
        internal double _offsetWidth = 0.0;
        internal double _offsetHeight = 0.0;

        public PowerPointPropertyOffset() : this(0, 0) { }

        /// <summary>
        /// Halves each offset and scales it by 1000 so it splits across two opposite sides. An
        /// offsetWidth of 10 becomes 5000 for left and for right, and FillRectangle counts in
        /// thousandths of a percent, so that is a 5% inset per side.
        /// </summary>
        public PowerPointPropertyOffset(double offsetWidth, double offsetHeight)
        {
            _offsetWidth = offsetWidth / 2.0 * 1000.0;
            _offsetHeight = offsetHeight / 2.0 * 1000.0;
        }

        public Drawing.Stretch GetStretch()
        {
            Drawing.Stretch stretch = new Drawing.Stretch();
            // Left and right share one value and top and bottom the other, which keeps the image
            // centered. Convert.ToInt32 rounds half to even.
            Drawing.FillRectangle fillRectangle = new Drawing.FillRectangle()
            {
                Left = System.Convert.ToInt32(this._offsetWidth),
                Top = System.Convert.ToInt32(this._offsetHeight),
                Right = System.Convert.ToInt32(this._offsetWidth),
                Bottom = System.Convert.ToInt32(this._offsetHeight)
            };
            stretch.Append(fillRectangle);
            return stretch;
        }
    }
}
