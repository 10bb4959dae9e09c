/*
 * Builds the picture markup for one image file and stores the file's bytes in the slide's package.
 * Serialize produces a standalone picture element for the shape tree. TableSerialize produces only
 * a fill element that references the image. Both methods derive a relationship id from the slide
 * part's current image count and pass that same id to AddImageToSlidePart, so the markup's Embed
 * value always names the image part that was just added. Each call therefore adds one more image
 * part, even when the same object is serialized again.
 */
using System.Linq;

using evrilix.ListLabel.Export.PowerPoint.Properties;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using UseLocalDpi = DocumentFormat.OpenXml.Office2010.Drawing.UseLocalDpi;
using Picture = DocumentFormat.OpenXml.Presentation.Picture;
using NonVisualPictureProperties = DocumentFormat.OpenXml.Presentation.NonVisualPictureProperties;
using NonVisualDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualDrawingProperties;
using NonVisualPictureDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualPictureDrawingProperties;
using BlipFill = DocumentFormat.OpenXml.Presentation.BlipFill;
using ShapeProperties = DocumentFormat.OpenXml.Presentation.ShapeProperties;

namespace evrilix.ListLabel.Export.PowerPoint
{
    public class PowerPointImage
    {
        private PowerPointPropertiesImage _propertiesImage;

        public PowerPointPropertyOffset Offset
        {
            get; set;
        }

        public PowerPointPropertiesImage Properties
        {
            get { return _propertiesImage; }
        }

        /// <summary>
        /// Every image starts with rectangle geometry and no Offset, so TableSerialize uses the
        /// plain stretch fill until an Offset is assigned.
        /// </summary>
        public PowerPointImage()
        {
            _propertiesImage = new PowerPointPropertiesImage();
            Properties.ShapeType = new PresetGeometry() { Preset = ShapeTypeValues.Rectangle };
            Offset = null;
        }

        public Picture Serialize(SlidePart slidePart)
        {
            Picture picture = new Picture();

            // The id is 915 plus the number of image parts already on the slide; with two images
            // present this gives "rId917". The part for this image is added only at the end of the
            // method, so the count read here does not include it.
            string embedId = "rId" + (slidePart.ImageParts.Count() + 915).ToString();

            NonVisualPictureProperties nonVisualPictureProperties1 = new NonVisualPictureProperties();
            // The id comes from the counter shared with every other kind of shape, while the name
            // is fixed, so all pictures carry the same name.
            NonVisualDrawingProperties nonVisualDrawingProperties1 = new NonVisualDrawingProperties() { Id = PowerPointShape.NextShapeId(), Name = "Picture 5" };
            NonVisualPictureDrawingProperties nonVisualPictureDrawingProperties1 = new NonVisualPictureDrawingProperties(new PictureLocks() { NoChangeAspect = true });
            ApplicationNonVisualDrawingProperties applicationNonVisualDrawingProperties1 = new ApplicationNonVisualDrawingProperties();

            nonVisualPictureProperties1.Append(nonVisualDrawingProperties1);
            nonVisualPictureProperties1.Append(nonVisualPictureDrawingProperties1);
            nonVisualPictureProperties1.Append(applicationNonVisualDrawingProperties1);

            BlipFill blipFill1 = new BlipFill();
            Blip blip1 = new Blip() { Embed = embedId };

            BlipExtensionList blipExtensionList1 = new BlipExtensionList();

            BlipExtension blipExtension1 = new BlipExtension() { Uri = "{28A0092B-C50C-407E-A947-70E740481C1C}" };
            UseLocalDpi useLocalDpi1 = new UseLocalDpi() { Val = false };
            useLocalDpi1.AddNamespaceDeclaration("a14", "http://schemas.microsoft.com/office/drawing/2010/main");

            blipExtension1.Append(useLocalDpi1);
            blipExtensionList1.Append(blipExtension1);

            blip1.Append(blipExtensionList1);

            Stretch stretch1 = new Stretch();
            FillRectangle fillRectangle1 = new FillRectangle();

            stretch1.Append(fillRectangle1);

            blipFill1.Append(blip1);
            blipFill1.Append(stretch1);

            // Position, size and geometry come from Properties, whose preset geometry the
            // constructor sets to a rectangle.
            ShapeProperties shapeProperties1 = Properties.Serialize();

            // The non-visual properties, the fill and the shape properties are appended in the
            // order that the picture element's schema requires.
            picture.Append(nonVisualPictureProperties1);
            picture.Append(blipFill1);
            picture.Append(shapeProperties1);

            // This runs after the blip has been given the same id, so the picture resolves to the
            // image part added here.
            AddImageToSlidePart(slidePart, embedId);

            return picture;
        }

        public DocumentFormat.OpenXml.Drawing.BlipFill TableSerialize(SlidePart slidePart)
        {
            string embedId = "rId" + (slidePart.ImageParts.Count() + 915).ToString();

            // Unlike the picture path, this fill carries a zero DPI and an empty source rectangle,
            // and it rotates with its shape.
            DocumentFormat.OpenXml.Drawing.BlipFill blipFill1 = new DocumentFormat.OpenXml.Drawing.BlipFill() { Dpi = (UInt32Value)0U, RotateWithShape = true };
            Blip blip1 = new Blip() { Embed = embedId };

            BlipExtensionList blipExtensionList1 = new BlipExtensionList();

            BlipExtension blipExtension1 = new BlipExtension() { Uri = "{28A0092B-C50C-407E-A947-70E740481C1C}" };
            UseLocalDpi useLocalDpi1 = new UseLocalDpi() { Val = false };
            useLocalDpi1.AddNamespaceDeclaration("a14", "http://schemas.microsoft.com/office/drawing/2010/main");
            blipExtension1.Append(useLocalDpi1);
            blipExtensionList1.Append(blipExtension1);

            blip1.Append(blipExtensionList1);

            SourceRectangle sourceRectangle1 = new SourceRectangle();

            Stretch stretch1 = null;

            // An Offset may supply its own stretch. When there is no Offset, or it returns null,
            // the image stretches to fill the whole rectangle instead.
            if (Offset != null)
                stretch1 = Offset.GetStretch();

            if (stretch1 == null)
            {
                stretch1 = new Stretch();
                FillRectangle fillRectangle1 = new FillRectangle();
                stretch1.Append(fillRectangle1);
            }

            blipFill1.Append(blip1);
            blipFill1.Append(sourceRectangle1);
            blipFill1.Append(stretch1);

            AddImageToSlidePart(slidePart, embedId);

            return blipFill1;
        }

        /// <summary>
        /// Creates an image part under the given relationship id and copies the file named by
        /// Properties.FileName into it. The file is opened only at this point, so it must exist and
        /// be readable when serialization runs, not when the object is built.
        /// </summary>
        private void AddImageToSlidePart(SlidePart slidePart, string embedId)
        {
            string partType = string.Empty;
            // Only a ".jpg" extension, in any letter case, gives JPEG; every other extension,
            // ".jpeg" included, is stored with the PNG content type.
            if (System.IO.Path.GetExtension(Properties.FileName).Equals(".jpg", System.StringComparison.OrdinalIgnoreCase))
                partType = "image/jpeg";
            else
                partType = "image/png";

            ImagePart imagePart1 = slidePart.AddNewPart<ImagePart>(partType, embedId);

            //Actual Image stream
            System.IO.FileStream stream = new System.IO.FileStream(Properties.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            // FeedData copies the stream's contents into the part, and the file is closed
            // afterwards.
            imagePart1.FeedData(stream);
            stream.Close();
        }
    }
}
