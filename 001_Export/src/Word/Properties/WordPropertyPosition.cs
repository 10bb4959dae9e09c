using DocumentFormat.OpenXml.Drawing;

namespace evrilix.ListLabel.Export.Word.Properties;

/// <summary>
/// Lage und Größe eines Objekts auf der Seite in EMU.
/// </summary>
public sealed class WordPropertyPosition
{
    /// <summary>
    /// All four values are EMU. Serialize and the anchor cast them to long, which drops any
    /// fraction.
    /// </summary>
    public double Left { get; private set; }
    public double Top { get; private set; }
    public double Width { get; private set; }
    public double Height { get; private set; }
    public bool VerticalFlip { get; set; }

    public void Set(double left, double top, double width, double height)
    {
        Left = left;
        Top = top;
        Width = width;
        Height = height;
    }

    /// <summary>Transformation der Form; die Lage auf der Seite trägt der Anker, daher Versatz 0.</summary>
    public Transform2D Serialize()
    {
        // The cast truncates toward zero, so a width of 12345.9 EMU becomes 12345.
        var transform = new Transform2D(new Offset { X = 0L, Y = 0L }, new Extents { Cx = (long)Width, Cy = (long)Height });
        // The flip attribute is written only when set, so unflipped shapes omit it.
        if (VerticalFlip)
        {
            transform.VerticalFlip = true;
        }
        return transform;
    }

    public override string ToString() => $"Position (EMU): Left={Left} Top={Top} Width={Width} Height={Height}";
}
