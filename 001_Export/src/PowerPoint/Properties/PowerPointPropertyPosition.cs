/*
 * Keeps a shape's offset, size, rotation and flip flags and writes them as DrawingML transforms.
 * Serialize gives an a:xfrm with flip attributes for shape properties, PresentationSerialize a
 * p:xfrm with offset and extents only. Values are doubles rounded to integers on output, and the
 * written offsets and extents are read as EMUs.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;


namespace evrilix.ListLabel.Export.PowerPoint.Properties
{
    public sealed class PowerPointPropertyPosition
    {



        /// <summary>
        /// Internal, so other classes in the assembly can read and write the raw values directly.
        /// </summary>
        internal double _left;
        internal double _top;
        internal double _width;
        internal double _height;
        internal double _rotation;



        public bool VerticalFlip { get; set; }
        public bool HorizontalFlip { get; set; }


        public PowerPointPropertyPosition()
            : this(0, 0, 0, 0, 0)
        {

        }

        public PowerPointPropertyPosition(double left, double top, double width, double height)
            : this(left, top, width, height, 0)
        {
        }

        public PowerPointPropertyPosition(double left, double top, double width, double height, double rotation)
        {
            this._left = left;
            this._top = top;
            this._width = width;
            this._height = height;
            this._rotation = rotation;
            this.VerticalFlip = false;
            this.HorizontalFlip = false;
        }

        /// <summary>
        /// Keeps the current rotation but, like the overload it calls, resets both flips.
        /// </summary>
        public void Set(double left, double top, double width, double height)
        {
            this.Set(left, top, width, height, this._rotation);

        }

        /// <summary>
        /// Flips are cleared here, so any flip must be set after calling Set.
        /// </summary>
        public void Set(double left, double top, double width, double height, double rotation)
        {
            this._left = left;
            this._top = top;
            this._width = width;
            this._height = height;
            this._rotation = rotation;
            this.VerticalFlip = false;
            this.HorizontalFlip = false;
        }

        public Transform2D Serialize()
        {
            Transform2D tf = new Transform2D();
            // Flip attributes are written only when true and are otherwise left out of the XML.
            if (VerticalFlip)
                tf.VerticalFlip = true;
            if (HorizontalFlip)
                tf.HorizontalFlip = true;

            // Convert.ToInt32 rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4, and
            // values outside the int range throw OverflowException.
            tf.Append(new Offset() { X = Convert.ToInt32(_left), Y = Convert.ToInt32(_top) });
            tf.Append(new Extents() { Cx = Convert.ToInt32(_width), Cy = Convert.ToInt32(_height) });

            return tf;
        }

        /// <summary>
        /// The p:xfrm form carries no flip attributes, even when a flip flag is set.
        /// </summary>
        public DocumentFormat.OpenXml.Presentation.Transform PresentationSerialize()
        {
            DocumentFormat.OpenXml.Presentation.Transform tf = new DocumentFormat.OpenXml.Presentation.Transform();
            tf.Append(new Offset() { X = Convert.ToInt32(_left), Y = Convert.ToInt32(_top) });
            tf.Append(new Extents() { Cx = Convert.ToInt32(_width), Cy = Convert.ToInt32(_height) });
            return tf;
        }
    }

}
