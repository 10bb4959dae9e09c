namespace evrilix.ListLabel.Export.PowerPoint;

/// <summary>
/// Umrechnung der Werte von List &amp; Label in PowerPoint-Einheiten.
/// </summary>
public static class PowerPointExportHelper
{
    /// <summary>1/1000 mm in EMU (1 mm = 36000 EMU).</summary>
    public static double ConvertToPowerPointCoordinates(double value) => value * 36;

    /// <summary>Punkt in 1/100 Punkt (Schriftgröße in DrawingML).</summary>
    public static double ConvertFontSize(double value) => value * 100;
}
