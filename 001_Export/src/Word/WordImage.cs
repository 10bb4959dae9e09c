using System;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml.Office2010.Word.DrawingShape;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using evrilix.ListLabel.Export.Word.Properties;
using A = DocumentFormat.OpenXml.Drawing;

namespace evrilix.ListLabel.Export.Word;

/// <summary>
/// Ein Bild: eine Form, die mit der Bilddatei gefüllt ist; frei auf der Seite oder in einer Tabellenzelle.
/// </summary>
public class WordImage : WordObject
{
    public WordPropertiesImage Properties { get; } = new WordPropertiesImage();
    public uint PageNumber { get; set; }
    public bool InTable { get; set; }

    public OpenXmlElement Serialize() => GenerateObject();

    /// <summary>Das Bild als Absatz mit eingebetteter (inline) Form für eine Tabellenzelle.</summary>
    public OpenXmlElement SerializeTable()
    {
        // Each call takes a new id from WordExport.UniqueID, so drawing ids stay distinct within
        // the document.
        var id = WordExport.UniqueID;
        var inline = new Inline(
            new Extent { Cx = (long)Properties.Position.Width, Cy = (long)Properties.Position.Height },
            new DocProperties { Id = id, Name = "Picture " + id },
            new A.Graphic(new A.GraphicData(GenerateObject()) { Uri = WordPage.WordprocessingShapeUri }))
        { DistanceFromTop = 0U, DistanceFromBottom = 0U, DistanceFromLeft = 0U, DistanceFromRight = 0U };
        // The inline drawing sits in its own paragraph, so it flows with the cell content instead
        // of being placed on the page.
        return new Paragraph(new Run(new Drawing(inline)));
    }

    /// <summary>Legt die Bilddatei als Teil des Dokuments ab und erzeugt die damit gefüllte Form.</summary>
    public override OpenXmlElement GenerateObject()
    {
        // Every call adds a new image part and reads the file again, so serializing the same image
        // twice embeds it twice.
        var part = Properties.MainDocumentPart;
        // Only ".jpg", in any case, selects JPEG. Every other extension, including ".jpeg", is
        // stored as PNG.
        var imagePart = part.AddImagePart(Path.GetExtension(Properties.FileName).Equals(".jpg", StringComparison.OrdinalIgnoreCase)
            ? ImagePartType.Jpeg
            : ImagePartType.Png);
        // A missing file throws here, after the image part has already been added.
        using (var stream = File.OpenRead(Properties.FileName))
        {
            imagePart.FeedData(stream);
        }

        var shapeProperties = Properties.Serialize();
        // The blip refers to the part by its relationship id, so the part must belong to this same
        // MainDocumentPart.
        shapeProperties.Append(new A.BlipFill(new A.Blip { Embed = part.GetIdOfPart(imagePart) }, new A.Stretch(new A.FillRectangle())));
        // An outline is written only for a positive stroke weight. Otherwise the shape has no
        // outline element.
        if (Properties.StrokeWeight > 0)
        {
            shapeProperties.Append(new A.Outline(new A.SolidFill(new A.RgbColorModelHex { Val = Properties.StrokeColor.ToString(false) }))
            {
                Width = Convert.ToInt32(Properties.StrokeWeight)
            });
        }
        return new WordprocessingShape(new NonVisualDrawingShapeProperties(), shapeProperties, new TextBodyProperties());
    }
}
