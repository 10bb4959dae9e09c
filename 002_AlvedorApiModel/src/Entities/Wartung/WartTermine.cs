using System;

namespace Alvedor.Api.Model.Entities.Wartung;

public partial class WartTermine
{
    /// <summary>
    /// Eindeutiger key für den Termin
    /// </summary>
    public string TerminKey { get; set; } = null!;

    /// <summary>
    /// Lfd Nr
    /// </summary>
    public int? LfdNr { get; set; }

    /// <summary>
    /// Verweis Wartung_Anlagen.Key
    /// </summary>
    public string AnlagenNr { get; set; } = null!;

    /// <summary>
    /// Monat oder Kalenderwoche (wenn Intervallart=1)
    /// </summary>
    public short? MonatKW { get; set; }

    /// <summary>
    /// Read this together with MonatKW and IntervallArt. MonatKW 3 means month 3 when IntervallArt
    /// is 0 and calendar week 3 when it is 1.
    /// </summary>
    public short? WartungsJahr { get; set; }

    /// <summary>
    /// Anzahl der Intervalle (also z.B. Quartal)
    /// </summary>
    public short? Interval { get; set; }

    /// <summary>
    /// normaler Monat = 0, KW = 1
    /// </summary>
    public short? IntervallArt { get; set; }

    public string? InfoText { get; set; }

    /// <summary>
    /// Date and clock time are held in two separate DateTime fields, TerminDatum and TerminUhrzeit.
    /// </summary>
    public DateTime? TerminDatum { get; set; }

    public DateTime? TerminUhrzeit { get; set; }

    public string? Monteur { get; set; }

    public bool? DruckeVertrPausch { get; set; }

    public string? Selekt { get; set; }

    public byte[]? UpsizeTs { get; set; }

    public int? Ebene { get; set; }

    public string? ErfasstUser { get; set; }

    public DateTime? ErfasstDatum { get; set; }

    public string? GeaendertUser { get; set; }

    public DateTime? GeaendertDatum { get; set; }

    public string? Kategorie { get; set; }

    public int? MontStrgTermineId { get; set; }

    public string? HauptMonteur { get; set; }

    /// <summary>
    /// A decimal, while other hour fields in this model are double, so mixing them needs a cast.
    /// </summary>
    public decimal? PlanStunden { get; set; }

    public string? Qualifikation { get; set; }

    public string? BenutzerFeld1 { get; set; }

    public string? BenutzerFeld2 { get; set; }

    public string? BenutzerFeld3 { get; set; }

    public string? BenutzerFeld4 { get; set; }

    public string? BenutzerFeld5 { get; set; }

    public WartTermine()
    {
    }

}
