using System;
using System.Globalization;

namespace evrilix.ListLabel.Export;

/// <summary>
/// Umrechnung zwischen Millimeter, Punkt und Twips (Dxa) für die OpenXML-Ausgabe.
/// </summary>
public static class UnitConverter
{
    /// <summary>
    /// Worked example: 10 mm / 25.4 × 72 ≈ 28.35 pt, and × 20 ≈ 567 twips. One inch, 25.4 mm, gives
    /// 72 pt and 1440 twips.
    /// </summary>
    private const double MillimeterPerInch = 25.4;
    private const double PointPerInch = 72;
    /// <summary>
    /// Twips are twentieths of a point, the "Dxa" unit of WordprocessingML widths and margins.
    /// </summary>
    private const double TwipsPerPoint = 20;

    /// <summary>Millimeter in Twips (1/20 pt, "Dxa").</summary>
    public static double MillimeterToDxa(double millimeter) => PointToTWIPS(MillimeterToPoint(millimeter));

    /// <summary>Millimeter in Punkt.</summary>
    public static double MillimeterToPoint(double millimeter) => millimeter / MillimeterPerInch * PointPerInch;

    /// <summary>Punkt in Millimeter.</summary>
    public static double PointToMM(double point) => point / PointPerInch * MillimeterPerInch;

    /// <summary>Punkt in Twips.</summary>
    public static double PointToTWIPS(double point) => point * TwipsPerPoint;

    /// <summary>Rundet auf die nächste ganze Zahl auf.</summary>
    public static double RoundToCeiling(double value) => Math.Ceiling(value);

    /// <summary>Rundet auf eine ganze Zahl und gibt sie kulturunabhängig (ohne Dezimalkomma) als Text aus, wie OpenXML-Attribute sie verlangen.</summary>
    public static string RoundValueAndSetCorrectDecimalDelimiter(double value) =>
        Math.Round(value, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
}
