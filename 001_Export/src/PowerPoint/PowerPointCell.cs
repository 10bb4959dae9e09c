using System.Linq;
using DocumentFormat.OpenXml;
using evrilix.ListLabel.Export.PowerPoint.Properties;
using A = DocumentFormat.OpenXml.Drawing;

namespace evrilix.ListLabel.Export.PowerPoint;

/// <summary>
/// Eine Zelle einer PowerPoint-Tabelle mit Text oder Bild, Rahmen, Hintergrund, Rändern und Verbindungen.
/// </summary>
public class PowerPointCell
{
    private A.TextBody _textBody;
    private A.BlipFill _image;

    /// <summary>Breite und Höhe in den Einheiten von List &amp; Label (für die Bildlage in der Zelle).</summary>
    public double Width { get; set; }
    public double Height { get; set; }

    public PowerPointPropertyBorder Border { get; } = new PowerPointPropertyBorder(HexColor.Black, 0);
    public PowerPointPropertyFill Fill { get; } = new PowerPointPropertyFill();
    public A.TableCellProperties Properties { get; } = new A.TableCellProperties();

    /// <summary>Innenränder in EMU.</summary>
    public int LeftMargin { get; set; }
    public int RightMargin { get; set; }
    public int TopMargin { get; set; }
    public int BottomMargin { get; set; }

    public int GridSpan { get; set; } = 1;
    public int RowSpan { get; set; } = 1;
    public bool HorizontalMerge { get; set; }
    public bool VerticalMerge { get; set; }

    /// <summary>Nimmt einen Textkörper auf; weitere Aufrufe hängen ihre Absätze an den ersten an.</summary>
    public void AddObjectToCell(OpenXmlCompositeElement textBody)
    {
        if (_textBody == null)
        {
            _textBody = (A.TextBody)textBody;
        }
        else
        {
            _textBody.Append(textBody.Elements<A.Paragraph>().Select(p => p.CloneNode(true)));
        }
    }

    public void AddImageToCell(A.BlipFill image) => _image = image;

    public A.TableCell Serialize()
    {
        var cell = new A.TableCell(_textBody ?? (A.TextBody)new PowerPointPropertyParagraphs().TableSerialize());
        if (GridSpan > 1) cell.GridSpan = GridSpan;
        if (RowSpan > 1) cell.RowSpan = RowSpan;
        if (HorizontalMerge) cell.HorizontalMerge = true;
        if (VerticalMerge) cell.VerticalMerge = true;

        Properties.LeftMargin = LeftMargin;
        Properties.RightMargin = RightMargin;
        Properties.TopMargin = TopMargin;
        Properties.BottomMargin = BottomMargin;
        Border.Serialize(Properties);
        if (Fill.Initialized)
        {
            Properties.Append(Fill.CreateFill(FillTypeValues.Solid));
        }
        else if (_image != null)
        {
            Properties.Append(_image);
        }
        cell.Append(Properties);
        return cell;
    }
}
