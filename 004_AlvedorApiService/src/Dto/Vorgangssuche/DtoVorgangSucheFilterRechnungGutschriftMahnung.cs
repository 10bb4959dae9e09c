namespace Alvedor.Api.Service.Dto.Vorgangssuche;

/// <summary>
/// Filterfelder der Suche nach Rechnungen, Gutschriften und Mahnungen (die Namen der Felder sind die Filternamen).
/// </summary>
public class DtoVorgangSucheFilterRechnungGutschriftMahnung
{
    /// <summary>
    /// All filters are strings, including DebNr and ProjNr, so number filters arrive as text.
    /// </summary>
    public string AdrAbt { get; set; }
    public string AdrFirma { get; set; }
    public string AdrStrasse { get; set; }
    public string AdrVorname { get; set; }
    public string DebNr { get; set; }
    public string ProjNr { get; set; }
}
