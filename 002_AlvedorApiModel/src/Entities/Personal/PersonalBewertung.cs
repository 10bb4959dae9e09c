/*
 * A dated rate set for one employee, valid from GueltigAb, with its own long id and entry and
 * change info.
 */
namespace Alvedor.Api.Model.Entities.Personal;

public class PersonalBewertung
{
    public long StdSatzId { get; set; }

    /// <summary>
    /// PersNr, not PersonalNr, holds the employee number here. RegelAzId below is non-nullable and
    /// defaults to 0, while Personal.RegelarbeitszeitId is int?.
    /// </summary>
    public int PersNr { get; set; }

    public decimal? StundenSatz { get; set; }

    public double? Insgemeinkosten { get; set; }

    public decimal? GesStundenSatz { get; set; }

    public double? StdKorrFaktor { get; set; }

    public DateTime? GueltigAb { get; set; }

    public int RegelAzId { get; set; }

    public string UserErfasst { get; set; }

    public DateTime? DatumErfasst { get; set; }

    public string UserAenderung { get; set; }

    public DateTime? DatumAenderung { get; set; }

    public Personal Personal { get; set; }
}
