namespace Alvedor.Api.Service.Dto.Allgemein;

/// <summary>
/// Mengeneinheit mit der Anzahl ihrer Nachkommastellen.
/// </summary>
public class DtoMengenEinheit
{
    public string Einheit { get; set; }

    /// <summary>
    /// Decimal places for quantities in this unit. For example, 2 shows 1.5 as 1.50.
    /// </summary>
    public short AnzahlNachkommastellen { get; set; }
}
