/*
 * One component of a bidder's price. It holds catalogue and article, short texts, raw material,
 * unit price, quantity, up to three discounts and a gross value, plus where, by whom and when it
 * was taken over.
 */
namespace Alvedor.Api.Model.Entities.Preisspiegel;

public class PsPreisZusammensetzung
{
    public int Id { get; set; }

    /// <summary>
    /// PreisId is a string, matching the string Id of PsPreise, reached through the nullable Preis
    /// reference.
    /// </summary>
    public string PreisId { get; set; }

    public PsPreise? Preis { get; set; }

    public string KatKuerzel { get; set; }

    public string ArtNr { get; set; }

    public string KText1 { get; set; }

    public string KText2 { get; set; }

    public int? KoArt { get; set; }

    public decimal? Rohstoff { get; set; }

    public decimal? EP { get; set; }

    public decimal? Menge { get; set; }

    public string Hinweis { get; set; }

    public string Merker { get; set; }

    public string UebernommenNach { get; set; }

    public string UebernommenDurch { get; set; }

    public DateTime? UebernommenAm { get; set; }

    public string Einheit { get; set; }

    /// <summary>
    /// PreisEH is an int?, unlike the double PosPEinh in PositionBase.
    /// </summary>
    public int? PreisEH { get; set; }

    public decimal? Rabatt1 { get; set; }

    public decimal? Rabatt2 { get; set; }

    public decimal? Rabatt3 { get; set; }

    public string Langtext { get; set; }

    public decimal? Brutto { get; set; }

    public string InfoText { get; set; }

    public int? Art { get; set; }

    public decimal? OriginalMenge { get; set; }
    
    public string GHAngebotsNr { get; set; }

    public string GHPosNr { get; set; }
}
