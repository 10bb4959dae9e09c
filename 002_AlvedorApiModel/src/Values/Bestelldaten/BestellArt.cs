/*
 * Int codes 0 to 5; a default value is Sonstiges.
 */
namespace Alvedor.Api.Model.Values.Bestelldaten;

/// <summary>
/// Bestellart
/// </summary>
public enum BestellArt
{
    Sonstiges = 0,
    Projekt=1,
    Regie=2,
    Lager=3,
    Wartungsanlage=4,
    Wartungsauftrag=5
}
