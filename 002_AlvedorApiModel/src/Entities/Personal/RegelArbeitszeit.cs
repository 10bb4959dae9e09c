/*
 * Flat row with seven column groups, prefixed Mon through Son, each holding one nullable number
 * (ArbZt) and three Von/Bis text pairs. No collection or index ties the groups together. Code that
 * works per weekday has to choose the columns by prefix.
 */
namespace Alvedor.Api.Model.Entities.Personal;

/// <summary>
/// Regelarbeitszeit (Tabelle RegelArbeitszeit): Sollstunden und bis zu drei Zeitblöcke (Uhrzeit als Text) je Wochentag
/// </summary>
public class RegelArbeitszeit
{
    public int Id { get; set; }
    public string Bezeichnung { get; set; }
    /// <summary>
    /// ArbZt is a nullable double, so null and 0 stay distinct: a day without a value differs from
    /// a day with zero.
    /// </summary>
    public double? MonArbZt { get; set; }
    /// <summary>
    /// Times are plain strings, and nothing here checks their format or that Von lies before Bis.
    /// Comparing them as text only orders correctly with a fixed-width format: "9:00" sorts after
    /// "10:00" ordinally, while "09:00" sorts before it.
    /// </summary>
    public string MonVon1 { get; set; }
    public string MonBis1 { get; set; }
    /// <summary>
    /// Blocks 2 and 3 use the same layout as block 1, and any of them can be null.
    /// </summary>
    public string MonVon2 { get; set; }
    public string MonBis2 { get; set; }
    public string MonVon3 { get; set; }
    public string MonBis3 { get; set; }
    public double? DieArbZt { get; set; }
    public string DieVon1 { get; set; }
    public string DieBis1 { get; set; }
    public string DieVon2 { get; set; }
    public string DieBis2 { get; set; }
    public string DieVon3 { get; set; }
    public string DieBis3 { get; set; }
    public double? MitArbZt { get; set; }
    public string MitVon1 { get; set; }
    public string MitBis1 { get; set; }
    public string MitVon2 { get; set; }
    public string MitBis2 { get; set; }
    public string MitVon3 { get; set; }
    public string MitBis3 { get; set; }
    public double? DonArbZt { get; set; }
    public string DonVon1 { get; set; }
    public string DonBis1 { get; set; }
    public string DonVon2 { get; set; }
    public string DonBis2 { get; set; }
    public string DonVon3 { get; set; }
    public string DonBis3 { get; set; }
    public double? FreArbZt { get; set; }
    public string FreVon1 { get; set; }
    public string FreBis1 { get; set; }
    public string FreVon2 { get; set; }
    public string FreBis2 { get; set; }
    public string FreVon3 { get; set; }
    public string FreBis3 { get; set; }
    public double? SamArbZt { get; set; }
    public string SamVon1 { get; set; }
    public string SamBis1 { get; set; }
    public string SamVon2 { get; set; }
    public string SamBis2 { get; set; }
    public string SamVon3 { get; set; }
    public string SamBis3 { get; set; }
    /// <summary>
    /// Son is the last of the seven groups. They share one layout, so adding or changing a column
    /// in one group has to be repeated in all seven.
    /// </summary>
    public double? SonArbZt { get; set; }
    public string SonVon1 { get; set; }
    public string SonBis1 { get; set; }
    public string SonVon2 { get; set; }
    public string SonBis2 { get; set; }
    public string SonVon3 { get; set; }
    public string SonBis3 { get; set; }
}
