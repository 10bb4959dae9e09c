/*
 * Lists wage types, each with a number, a label, a processing marker and its text, an evaluation
 * factor, a fixed amount, entry and change info and two flags.
 */
namespace Alvedor.Api.Model.Entities.Personal;

public class LohnArten
{
    public int LohnArt { get; set; }

    public string Beschriftung { get; set; }

    /// <summary>
    /// Nullable enum value, so a wage type may have no processing marker at all.
    /// </summary>
    public VerarbeitungsMerker? VerarbMerker { get; set; }

    public string VerarbBez { get; set; }

    public double? BewertungsFaktor { get; set; }

    public decimal? FixBetrag { get; set; }

    public string UserErfasst { get; set; }

    public DateTime? DatumErfasst { get; set; }

    public string UserAenderung { get; set; }

    public DateTime? DatumAenderung { get; set; }

    public bool? Unproduktiv { get; set; }

    public bool? Inaktiv { get; set; }
}
