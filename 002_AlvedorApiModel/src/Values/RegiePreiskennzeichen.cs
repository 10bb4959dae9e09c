/*
 * Six codes, 0 to 5; VkPreis1 to VkPreis3 carry their digit as their numeric value.
 */
namespace Alvedor.Api.Model.Values;

/// <summary>
/// Regie Preiskennzeichen
/// </summary>
public enum RegiePreiskennzeichen
{
    AllgemeineKalkulationsdaten = 0,
    VkPreis1 = 1,
    VkPreis2 = 2,
    VkPreis3 = 3,
    Bruttopreis = 4,
    AdressbezogeneKalkulationsdaten = 5
}
