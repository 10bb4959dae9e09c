/*
 * One position of a price-comparison project: text id, owning project, key, numbering, short and
 * long texts, quantity, unit, material purchase and sale price, and order quantity.
 */
namespace Alvedor.Api.Model.Entities.Preisspiegel;

public class PsPositionen
{
    public string Id { get; set; }

    /// <summary>
    /// PSProjektId is the int form of the Projekt reference. Further down, MaterialEK is double
    /// while MaterialVK is decimal.
    /// </summary>
    public int PSProjektId { get; set; }

    public PsProjekt Projekt { get; set; }

    public string Schluessel { get; set; }

    public string PosTitel { get; set; }

    public string PosNr { get; set; }

    public string PosUNr { get; set; }

    public string PosSaSz { get; set; }

    public string Kurztext1 { get; set; }

    public string Kurztext2 { get; set; }

    public string Langtext { get; set; }

    public double? Menge { get; set; }

    public string Einheit { get; set; }

    public double? MaterialEK { get; set; }

    public short? KoArt { get; set; }

    public double? Bestellmenge { get; set; }

    public decimal? MaterialVK { get; set; }
}
