using Alvedor.Api.Service.Dto.Adressen;

namespace Alvedor.Api.Service.Dto.Aktivitaeten;

/// <summary>
/// Eine der Aktivität zugeordnete Adresse mit Anrede (als Text) und ihren Kontakten.
/// </summary>
public class DtoAktivitaetAdresse : DtoAdresse
{
    public string Anrede { get; set; }

    /// <summary>
    /// Empty by default, so it is never null unless null is assigned.
    /// </summary>
    public IEnumerable<DtoKontakt> Kontakte { get; set; } = [];
}
