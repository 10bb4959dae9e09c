/*
 * Records one training or qualification of an employee. It holds the date, title, days, place,
 * costs, whether it was internal or external, recurrence and a check of its effect.
 */
namespace Alvedor.Api.Model.Entities.Personal;

public class PersonalQualifikation
{
    public int Id { get; set; }

    public int PersonalNr { get; set; }

    public Personal Personal { get; set; }

    /// <summary>
    /// Datum, AnzahlTage and AusbildungsKosten are non-nullable, so an unset object reads
    /// DateTime.MinValue, 0 and 0 rather than null.
    /// </summary>
    public DateTime Datum { get; set; }

    public string Bezeichnung { get; set; }

    public double AnzahlTage { get; set; }

    public string SeminarOrt { get; set; }
    
    public string AdressKuerzel { get; set; }
    public string Selekt1 { get; set; }

    public string Selekt2 { get; set; }

    public string Zusatz1 { get; set; }

    public string Zusatz2 { get; set; }

    public string Zusatz3 { get; set; }

    /// <summary>
    /// Abteilung here is a plain number, not the ErlGrp object that Personal uses.
    /// </summary>
    public int? Abteilung { get; set; }

    public decimal AusbildungsKosten { get; set; }


    public string SeminarBewertung { get; set; }

    public string SchulungInternExtern { get; set; }

    public decimal? InterneKosten { get; set; }

    public bool? SchulungWiederkehrend { get; set; }

    public string WiederkehrendText { get; set; }

    public string WiederkehrendTermin { get; set; }

    public bool? WirksamkeitGeprueft { get; set; }

    public string WirksamkeitText { get; set; }

    public string Kategorie { get; set; }
}
