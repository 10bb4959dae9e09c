/*
 * Activity DTO that extends the base with a priority id, a Vorgang subject, the active feedback
 * kind, an optional appointment, informed users and twenty user fields.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.Aktivitaeten;

/// <summary>
/// Aktivität mit Priorität, Benutzerfeldern, Termin und den informierten Benutzern.
/// </summary>
public class DtoAktivitaet : DtoAktivitaetBase
{
    public int? PrioritaetId { get; set; }

    /// <summary>Bezeichnung des Vorgangs (Projekt, Regie, Anlage, Adresse, Bestellung, Eingangsrechnung).</summary>
    public string Vorgangsbetreff { get; set; }

    public AktiveRueckmeldungArt AktiveRueckmeldungArt { get; set; }

    public DtoTerminBase Termin { get; set; }

    /// <summary>
    /// The new keyword hides the base Users list of DtoUser. Code that sees the object as
    /// DtoAktivitaetBase reads the base list, so the two lists are separate, and each is filled
    /// only through the type it is accessed by.
    /// </summary>
    public new IEnumerable<DtoUserInformiert> Users { get; set; } = Array.Empty<DtoUserInformiert>();

    /// <summary>
    /// Benutzerfeld1 to 10 are text, and 11 to 20 are nullable bools, where null is a third state
    /// beside true and false.
    /// </summary>
    public string Benutzerfeld1 { get; set; }
    public string Benutzerfeld2 { get; set; }
    public string Benutzerfeld3 { get; set; }
    public string Benutzerfeld4 { get; set; }
    public string Benutzerfeld5 { get; set; }
    public string Benutzerfeld6 { get; set; }
    public string Benutzerfeld7 { get; set; }
    public string Benutzerfeld8 { get; set; }
    public string Benutzerfeld9 { get; set; }
    public string Benutzerfeld10 { get; set; }
    public bool? Benutzerfeld11 { get; set; }
    public bool? Benutzerfeld12 { get; set; }
    public bool? Benutzerfeld13 { get; set; }
    public bool? Benutzerfeld14 { get; set; }
    public bool? Benutzerfeld15 { get; set; }
    public bool? Benutzerfeld16 { get; set; }
    public bool? Benutzerfeld17 { get; set; }
    public bool? Benutzerfeld18 { get; set; }
    public bool? Benutzerfeld19 { get; set; }
    public bool? Benutzerfeld20 { get; set; }
}
