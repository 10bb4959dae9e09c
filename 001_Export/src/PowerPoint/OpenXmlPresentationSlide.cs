/*
 * Extends the Open XML slide element so that export objects can be placed on it. Each Insert
 * method serializes its object and appends the result to the end of the slide's shape tree, so
 * objects inserted later are drawn above earlier ones.
 */
using System.Linq;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using evrilix.ListLabel.Export.PowerPoint;
using evrilix.ListLabel.Export.PowerPoint.Properties;

namespace evrilix.ListLabel.Export.PowerPoint
{
    class OpenXmlPresentationSlide : Slide
    {
        public void InsertShape(PowerPointShape shape)
        {
            CommonSlideData.ShapeTree.Append(shape.Serialize());
        }

        public void InsertLine(PowerPointLine line)
        {
            CommonSlideData.ShapeTree.Append(line.Serialize());
        }

        public void InsertImage(PowerPointImage image)
        {
            // Only images are given the slide's own part, because serializing an image also stores
            // the image data as a part of that slide.
            CommonSlideData.ShapeTree.Append(image.Serialize(SlidePart));
        }

        public void InsertTextarea(PowerPointTextBox textArea)
        {
            CommonSlideData.ShapeTree.Append(textArea.Serialize());
        }

        public void InsertTable(PowerPointTable table)
        {
            CommonSlideData.ShapeTree.Append(table.Serialize());
        }
    }
}
