namespace Alvedor.Api.Shared.Dto.Recht;

/// <summary>
/// Levels rise in steps of 10, so comparisons such as &gt;= Schreiben rank them. Aliases share the
/// value, so at runtime they cannot be told apart, and ToString may print any alias.
/// </summary>
public enum RechtLevel : int
{
    Kein = 0,
    Lesen = 10,
    Schreiben = 20,
    Loeschen = 30,

    // Andere Namen der Stufen, wie Aufrufer sie verwenden (gespeichert werden nur 0, 10, 20, 30)
    None = Kein,
    Keine = Kein,
    Deny = Kein,

    AllowRead = Lesen,
    Ansehen = Lesen,
    Anzeigen = Lesen,
    AnzeigenUndLesen = Lesen,
    Darstellen = Lesen,
    Einsehen = Lesen,
    Gelb = Lesen,
    Lesend = Lesen,
    Leserecht = Lesen,
    Readonly = Lesen,

    Aendern = Schreiben,
    Ändern20 = Schreiben,
    AllowWrite = Schreiben,
    AnzeigenVeraendern = Schreiben,
    Bearbeiten = Schreiben,
    DATA_MANAGE = Schreiben,
    Delegiert = Schreiben, // andere Fassung der Delegier-Prüfung verlangt Schreiben
    Edit = Schreiben,
    Editieren = Schreiben,
    Schreibend = Schreiben,
    Schreibrecht = Schreiben,
    Verändern = Schreiben,

    // Höchste Stufe; ADMIN erhält Full auf jedes Recht
    AllowDelete = Loeschen,
    Löschen = Loeschen,
    Loeschrecht = Loeschen,
    SchreibenFertigmeldung = Loeschen,
    Admin = Loeschen,
    Full = Loeschen,
    Vollzugriff = Loeschen,
    VollzugriffDarf = Loeschen
}
