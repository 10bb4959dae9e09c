namespace evrilix.ListLabel.Export.Helper;

/// <summary>
/// Füllmuster, wie List &amp; Label sie in <c>fillPattern</c> übergibt (1 einfarbig, 2 und 3 Verlauf; vgl. WordRectProperties).
/// </summary>
public enum FillPattern
{
    FillPatternSolid = 1,
    FillPatternTranslucent = 2,
    FillPatternOpaque = 3
}
