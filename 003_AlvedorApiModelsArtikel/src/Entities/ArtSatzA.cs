/*
 * Entity for table ARTSATZA, one row per Schluessel, paired one-to-one with ArtSatzB through that
 * same key. Apart from IxeanNr, which maps to column Ixean_Nr, each property maps by convention to
 * a column of its own name.
 */
using System;

namespace Alvedor.Api.Models.Artikel.Entities;

public class ArtSatzA
{
    /// <summary>
    /// Primary key and also the foreign key to ArtSatzB; EF needs a value before the entity can be
    /// added.
    /// </summary>
    public string? Schluessel { get; set; }

    public string? Bereich { get; set; }

    public string? Artikelnummer { get; set; }

    public string? Kurztext1 { get; set; }

    public string? Kurztext2 { get; set; }

    public string? Mengeneinheit { get; set; }

    public string? Hauptwarengruppe { get; set; }

    public string? Warengruppe { get; set; }

    public string? Matchcode { get; set; }

    public string? AltNrKurzel { get; set; }

    public string? AlternativNr { get; set; }

    public string? Eannr { get; set; }

    public string? Katalogseite { get; set; }

    public string? HerstKurzel { get; set; }

    public string? HerstNummer { get; set; }

    public string? HerstType { get; set; }

    /// <summary>
    /// float? maps to SQL Server real, a single-precision type, while double properties such as
    /// KalkUmrFakt map to float.
    /// </summary>
    public float? VerpMenge { get; set; }

    public string? RevKurzel { get; set; }

    public string? RevNummer { get; set; }

    public string? AnbindNr { get; set; }

    public string? LangtextNr { get; set; }

    public float? TextKz { get; set; }

    public double? KalkUmrFakt { get; set; }

    public string? KalkEinheit { get; set; }

    public string? Dimensionstext { get; set; }

    public string? IxherstNummer { get; set; }

    public string? IxherstType { get; set; }

    public string? Ixmatchcode { get; set; }

    public string? Ixkatalogseite { get; set; }

    public string? IxalternativNr { get; set; }

    public string? Ixhauptwarengruppe { get; set; }

    public string? IxeanNr { get; set; }

    public bool? Favorit { get; set; }

    public string? PreisRefererenz { get; set; }

    public short? ZustandMk { get; set; }

    public double? Gewicht { get; set; }

    public string? ZollTarifNr { get; set; }

    public string? Benutzer1 { get; set; }

    public string? Benutzer2 { get; set; }

    public string? Benutzer3 { get; set; }

    public string? Benutzer4 { get; set; }

    public string? Benutzer5 { get; set; }

    public string? Benutzer6 { get; set; }

    public string? Benutzer7 { get; set; }

    public string? Benutzer8 { get; set; }

    public string? Benutzer9 { get; set; }

    public string? Benutzer10 { get; set; }

    public string? LieferantenId { get; set; }

    public bool? Provision { get; set; }

    public string? ChkKurztext1 { get; set; }

    public string? ChkKurztext2 { get; set; }

    public string? LagerNr { get; set; }

    /// <summary>
    /// Row of ArtSatzB with the same Schluessel; null unless loaded with Include or already tracked
    /// by the context.
    /// </summary>
    public ArtSatzB? ArtSatzB { get; set; }

    /// <summary>
    /// No column type is configured, so EF maps it by convention to datetime2 rather than the
    /// smalldatetime used in ArtSatzB.
    /// </summary>
    public DateTime? LastUsage { get; set; }
}
