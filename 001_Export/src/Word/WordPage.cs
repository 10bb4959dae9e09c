using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml.Wordprocessing;
using evrilix.ListLabel.Export.Word.Properties;
using A = DocumentFormat.OpenXml.Drawing;

namespace evrilix.ListLabel.Export.Word;

/// <summary>
/// Eine Seite des Berichts: jedes Objekt hängt als seitenbezogen positionierter Anker an einem gemeinsamen Absatz.
/// </summary>
public class WordPage
{
    /// <summary>
    /// The graphic data URI must match the namespace that WordprocessingShape belongs to, or Word
    /// does not recognise the shape.
    /// </summary>
    internal const string WordprocessingShapeUri = "http://schemas.microsoft.com/office/word/2010/wordprocessingShape";

    /// <summary>
    /// All objects of a page hang on this one paragraph. Their places come from the page-relative
    /// anchors, not from the text flow.
    /// </summary>
    public Paragraph Paragraph { get; } = new Paragraph();

    public void AppendElement(WordPropertiesBase properties, OpenXmlElement element) =>
        Paragraph.Append(new Run(new Drawing(CreateAnchor(properties.Position, element))));

    public void AppendPicture(WordPropertiesImage properties, OpenXmlElement element) => AppendElement(properties, element);

    /// <summary>
    /// Appends a page break run at the end. FinishDocument removes it again from the last page.
    /// </summary>
    public void AppendPageBreak() => Paragraph.Append(new WordPageBreak().Serialize());

    private static Anchor CreateAnchor(WordPropertyPosition position, OpenXmlElement shape)
    {
        // The same id is used for RelativeHeight, so shapes added later stack above earlier ones.
        var id = WordExport.UniqueID;
        // The children are appended in the given order, which is the order the anchor schema
        // requires. Rearranging them gives an invalid drawing.
        return new Anchor(
            new SimplePosition { X = 0L, Y = 0L },
            new HorizontalPosition(new PositionOffset(((long)position.Left).ToString())) { RelativeFrom = HorizontalRelativePositionValues.Page },
            new VerticalPosition(new PositionOffset(((long)position.Top).ToString())) { RelativeFrom = VerticalRelativePositionValues.Page },
            new Extent { Cx = (long)position.Width, Cy = (long)position.Height },
            new EffectExtent { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
            new WrapNone(),
            new DocProperties { Id = id, Name = "Shape " + id },
            new NonVisualGraphicFrameDrawingProperties(),
            new A.Graphic(new A.GraphicData(shape) { Uri = WordprocessingShapeUri }))
        {
            DistanceFromTop = 0U,
            DistanceFromBottom = 0U,
            DistanceFromLeft = 0U,
            DistanceFromRight = 0U,
            SimplePos = false,
            RelativeHeight = id,
            BehindDoc = false,
            Locked = false,
            LayoutInCell = true,
            AllowOverlap = true
        };
    }
}
