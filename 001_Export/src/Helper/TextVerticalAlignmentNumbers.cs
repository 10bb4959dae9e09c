namespace evrilix.ListLabel.Export.Helper;

/// <summary>
/// Vertikale Ausrichtung, wie List &amp; Label sie in <c>verticalAlignment</c> übergibt (-1: keine Angabe).
/// </summary>
public enum TextVerticalAlignmentNumbers
{
    Top = 0,
    Center = 1,
    Bottom = 2
}
