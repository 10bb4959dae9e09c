namespace Alvedor.Api.Model.Entities.Grunddaten;

/// <summary>
/// Data-only record with a long key, nullable decimal rate fields in parallel groups, a note and
/// change audit fields. It computes nothing.
/// </summary>
public class MittelLohnWerte
{
    public long Id { get; set; }
    public string? MandantenNr { get; set; }
    /// <summary>
    /// The Projekt and Werkstatt fields form two parallel sets, each with ProStd, GKProz, VKZuschl,
    /// VKProStd, VKProMin and VKProEH. Storing 60 in VKProStd does not set VKProMin, because every
    /// field is kept exactly as given.
    /// </summary>
    public decimal? ProjektLohnProStd { get; set; }
    public decimal? ProjektLohnGKProz { get; set; }
    public decimal? ProjektLohnVKZuschl { get; set; }
    public decimal? ProjektVKProStd { get; set; }
    public decimal? ProjektVKProMin { get; set; }
    public decimal? ProjektVKProEH { get; set; }
    public decimal? WerkstattLohnProStd { get; set; }
    public decimal? WerkstattLohnGKProz { get; set; }
    public decimal? WerkstattLohnVKZuschl { get; set; }
    public decimal? WerkstattVKProStd { get; set; }
    public decimal? WerkstattVKProMin { get; set; }
    public decimal? WerkstattVKProEH { get; set; }
    public string? AllgemeineNotiz { get; set; }
    /// <summary>
    /// The Bst and Wst fields mirror each other the same way: seven decimals each, none derived
    /// from another.
    /// </summary>
    public decimal? BstDirekteLoKosten { get; set; }
    public decimal? BstLoZusatzKosten { get; set; }
    public decimal? BstLoNebenKosten { get; set; }
    public decimal? BstBstGKZuschlagProz { get; set; }
    public decimal? BstAllGKZuschlagProz { get; set; }
    public decimal? BstVKZuschlagProz { get; set; }
    public decimal? BstLohnVK { get; set; }
    public decimal? WstDirekteLoKosten { get; set; }
    public decimal? WstLoZusatzKosten { get; set; }
    public decimal? WstLoNebenKosten { get; set; }
    public decimal? WstBstGKZuschlagProz { get; set; }
    public decimal? WstAllGKZuschlagProz { get; set; }
    public decimal? WstVKZuschlagProz { get; set; }
    public decimal? WstLohnVK { get; set; }
    /// <summary>
    /// GeaendertAm and GeaendertDurch are plain fields, and this class does not update them when
    /// other values change.
    /// </summary>
    public DateTime? GeaendertAm { get; set; }
    public string? GeaendertDurch { get; set; }
}
