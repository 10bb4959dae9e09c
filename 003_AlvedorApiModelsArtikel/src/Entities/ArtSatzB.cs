/*
 * Entity for table ARTSATZB, the principal side of the one-to-one pair with ArtSatzA, sharing
 * Schluessel as key. Its configuration fixes the date, money and ntext column types and gives the
 * price columns a database default of 0.
 */
using System;

namespace Alvedor.Api.Models.Artikel.Entities;

public class ArtSatzB
{
    /// <summary>
    /// Same value as ArtSatzA.Schluessel for the paired row; each ArtSatzA row depends on one
    /// ArtSatzB row with it.
    /// </summary>
    public string? Schluessel { get; set; }

    public double? Rabatt { get; set; }

    public float? Preiskennzeichen { get; set; }

    public float? Preiseinheit { get; set; }

    public float? Kostenart { get; set; }

    public float? Mwst { get; set; }

    public decimal? NettoPreis { get; set; }

    public decimal? BruttoPreis { get; set; }

    public decimal? SonderPreis { get; set; }

    public decimal? ZubehorPreis { get; set; }

    public string? Rabattgruppe { get; set; }

    public string? ZuschlagSatz { get; set; }

    public double? MontageZt { get; set; }

    public double? WerkstattZt { get; set; }

    public double? DemontZt { get; set; }

    public float? ZeitKz { get; set; }

    /// <summary>
    /// Stored as smalldatetime, so seconds are rounded to the nearest minute on save.
    /// </summary>
    public DateTime? AendDatum { get; set; }

    /// <summary>
    /// A null value on insert is left out of the statement, so the database default stores 0.
    /// </summary>
    public decimal? VkPreis1 { get; set; }

    public decimal? VkPreis2 { get; set; }

    public decimal? VkPreis3 { get; set; }

    public decimal? VkZubehor { get; set; }

    public decimal? VkPreisMontage { get; set; }

    public decimal? VkPreisWerkstatt { get; set; }

    public decimal? VkPreisDemontage { get; set; }

    public DateTime? GueltigDatum { get; set; }

    public decimal? GueltigBrutto { get; set; }

    public decimal? GueltigNetto { get; set; }

    public string? Vaufruf { get; set; }

    public decimal? StreckenPr { get; set; }

    public decimal? RichtPr { get; set; }

    public short? LagerMk { get; set; }

    public short? LoeschMk { get; set; }

    public DateTime? LoeschDat { get; set; }

    public decimal? LadenVk { get; set; }

    public bool? Konv2Euro { get; set; }

    public DateTime? CreateDate { get; set; }

    public string? CreateUser { get; set; }

    public string? EditUser { get; set; }

    public string? ChkRabattgruppe { get; set; }

    public double? ChkRabatt { get; set; }

    public decimal? ChkNettoPreis { get; set; }

    public decimal? ChkBruttoPreis { get; set; }

    public string? PreisHistorie { get; set; }

    /// <summary>
    /// Navigation back to the dependent ArtSatzA; an ArtSatzB row may exist without one.
    /// </summary>
    public ArtSatzA? ArtSatzA { get; set; }
}
