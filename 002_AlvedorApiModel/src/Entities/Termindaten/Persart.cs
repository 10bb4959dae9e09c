namespace Alvedor.Api.Model.Entities.Termindaten;

/// <summary>
/// Several names share one numeric value, so there are only four distinct values (0, 1, 2, 3). A
/// switch cannot list two aliases of the same value, and ToString gives only one of the names for
/// it.
/// </summary>
public enum Persart
{
    Benutzer = 0,
    PersonalNummer = 1,
    Geraet = 2,
    // Namen der Aufrufer (004/006)
    Mitarbeiter = PersonalNummer,
    Personal = PersonalNummer,
    Personalnummer = PersonalNummer,
    Intern = PersonalNummer,
    Monteur = PersonalNummer,
    FremdTechniker = PersonalNummer,
    Teilnehmer = Benutzer,
    Username = Benutzer,
    Person = Benutzer,
    Aktuell = Benutzer,
    Firma = Benutzer,
    IntTechniker = Benutzer,
    /// <summary>
    /// Extern is the only value here that is not an alias of 0, 1 or 2.
    /// </summary>
    Extern = 3,
    // Namen der Aufrufer (004): VK-Berater mit Benutzerkürzel, Montagedienst mit Personalnummer
    VKBERATER = Benutzer,
    MONTAGEDIENST = PersonalNummer,
    AusKomponenteSoftENP = PersonalNummer, // Name der Aufrufer (004): Teilnehmer mit Personalnummer
}
