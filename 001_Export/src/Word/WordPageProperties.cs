using System;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.Word;

/// <summary>
/// Seitenformat des Dokuments; Maße in 1/1000 mm wie von List &amp; Label geliefert.
/// </summary>
public class WordPageProperties
{
    /// <summary>1 Hochformat, 2 Querformat (DMORIENT_PORTRAIT/DMORIENT_LANDSCAPE).</summary>
    public int Orientation { get; set; } = 1;
    /// <summary>
    /// The defaults 210000 × 297000 thousandths of a millimetre are 210 × 297 mm, in portrait.
    /// </summary>
    public int Height { get; set; } = 297000;
    public int Width { get; set; } = 210000;
    public int MarginLeft { get; set; }
    public int MarginBottom { get; set; }
    public int MarginRight { get; set; }
    public int MarginTop { get; set; }

    /// <summary>Abschnittseigenschaften (Seitengröße, Ausrichtung, Ränder) für das Ende des Dokumentkörpers.</summary>
    public SectionProperties Serialize() => new SectionProperties(
        new PageSize
        {
            Width = Twips(Width),
            Height = Twips(Height),
            Orient = Orientation == 2 ? PageOrientationValues.Landscape : PageOrientationValues.Portrait
        },
        new PageMargin
        {
            Left = Twips(MarginLeft),
            Right = Twips(MarginRight),
            Top = (int)Twips(MarginTop),
            Bottom = (int)Twips(MarginBottom),
            Header = 0U,
            Footer = 0U,
            Gutter = 0U
        });

    /// <summary>
    /// Example: 210000 → 210 mm → 595.28 pt → 11905.5 twips, rounded to 11906. A negative value
    /// makes Convert.ToUInt32 throw an OverflowException.
    /// </summary>
    private static uint Twips(int thousandthMillimeter) => Convert.ToUInt32(UnitConverter.MillimeterToDxa(thousandthMillimeter / 1000d));
}
