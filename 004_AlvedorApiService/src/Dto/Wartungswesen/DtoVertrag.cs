/*
 * Extends DtoVertragBase with the full Vertrag record: texts, current and previous amounts,
 * price-increase settings, billing month and cycle, ten free Benutzerfeld strings, audit stamps
 * and order references. Its one computed member, VertragAktiv, is derived from the inherited
 * ResolvedStatus and has no setter.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using System;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoVertrag : DtoVertragBase
{
    public string Beschreibung { get; set; }
    public string Text { get; set; }
    public DateTime? Datum { get; set; }
    public decimal? Betrag { get; set; }
    public decimal? BetragZuvor { get; set; }
    public DateTime? LetztePreisAenderung { get; set; }
    public DateTime? NaechstePreisErhoehung { get; set; }
    // Intervall
    public int? IntervalErhoehung { get; set; }
    public int? ErhoehungsArt { get; set; }
    public decimal? Erhoehung { get; set; }
    public decimal? KalkStunden { get; set; }
    public int? Rechnungsmonat { get; set; }
    /// <summary>
    /// RechnungszyklusInMonaten is a month count held as a nullable int.
    /// </summary>
    public int? RechnungszyklusInMonaten { get; set; }
    public string Selekt { get; set; }
    public string RechTextNr { get; set; }
    public DateTime? LetzteRechnung { get; set; }
    public int AbteilungsNr { get; set; }
    public int? Kondition { get; set; }
    public string KuendigungsGrund { get; set; }
    public DateTime? LetzterLeistungsMonat { get; set; }
    public string Benutzerfeld1 { get; set; }
    public string Benutzerfeld2 { get; set; }
    public string Benutzerfeld3 { get; set; }
    public string Benutzerfeld4 { get; set; }
    public string Benutzerfeld5 { get; set; }
    public string Benutzerfeld6 { get; set; }
    public string Benutzerfeld7 { get; set; }
    public string Benutzerfeld8 { get; set; }
    public string Benutzerfeld9 { get; set; }
    public string Benutzerfeld10 { get; set; }
    public string AbweichendeRechnungsAdresse { get; set; }
    public bool AutomatischeErhoehungAktiv { get; set; }

    /// <summary>
    /// True only when ResolvedStatus lies in the inclusive range from AktiverVertrag to
    /// VertragAuslaufend. The relational pattern compares the enums' underlying numbers, so any
    /// value numbered between the two also counts, and renumbering the enum changes the result. A
    /// null ResolvedStatus fails the pattern and gives false.
    /// </summary>
    public bool VertragAktiv => ResolvedStatus is >= ResolvedVertragStatus.AktiverVertrag
                                             and <= ResolvedVertragStatus.VertragAuslaufend;

    /// <summary>
    /// ErfasstDatum is non-nullable and defaults to DateTime.MinValue when unset, whereas
    /// GeaendertDatum is nullable and stays null until a change is recorded.
    /// </summary>
    public DateTime ErfasstDatum { get; set; }
    public string ErfasstUser { get; set; }
    public DateTime? GeaendertDatum { get; set; }
    public string GeaendertUser { get; set; }
    public bool AbrechnungNachErbrachterLeistung { get; set; }
    public string Auftragsnummer { get; set; }
    public string ExterneAuftragsnummer { get; set; }
    public string HerkunftInfos { get; set; }
}
