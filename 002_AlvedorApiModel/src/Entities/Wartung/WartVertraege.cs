using System;

namespace Alvedor.Api.Model.Entities.Wartung;

/// <summary>
/// Wartungsvertraege mit Anlage verknüpft
/// </summary>
public partial class WartVertraege
{
    /// <summary>
    /// Verweis Wartung_Anlagen.Key
    /// </summary>
    public string AnlagenNr { get; set; } = null!;

    /// <summary>
    /// Vertrags-Nummer; K1: Pausch. K2: Menge große Anlagen (Anzahl Geräte 5-x) K3: kleine Anlagen (1-5 Geräte). K4: Verzeichnis lfd.
    /// </summary>
    public string Nummer { get; set; } = null!;

    /// <summary>
    /// Vertrags-Bezeichnung
    /// </summary>
    public string? Bezeichnung { get; set; }

    /// <summary>
    /// Memo-Feld: Beschreibung des zu erbringenden Wartungsumfangs
    /// </summary>
    public string? Text { get; set; }

    /// <summary>
    /// Datum des Vertrags (nur bei Neuabschluss, Vertragserweiterung oder Vertragserneuerung (Anschlussvertrag))
    /// </summary>
    public DateTime? Datum { get; set; }

    /// <summary>
    /// Vertrag ab
    /// </summary>
    public DateTime? Beginn { get; set; }

    /// <summary>
    /// Vertrag bis
    /// </summary>
    public DateTime? Ende { get; set; }

    /// <summary>
    /// Betrag Wartungsvertrag netto
    /// </summary>
    public decimal? Betrag { get; set; }

    /// <summary>
    /// Betrag vor der letzten Preisänderung
    /// </summary>
    public decimal? BetragZuvor { get; set; }

    /// <summary>
    /// Datum der letzten Preisänderung
    /// </summary>
    public DateTime? DatLetztePrAend { get; set; }

    /// <summary>
    /// Datum der nächsten Preiserhöhung (wird nach Erhöhung anhand der Intervalle ermittelt)
    /// </summary>
    public DateTime? DatPreisErhoehung { get; set; }

    /// <summary>
    /// Intervall in dem der Preis erhöht wird (ist das Intervall > Anzahl Monate bis zur letzte Erhoehung + aktuell, wird's nicht erhöht)
    /// </summary>
    public int? IntervalErhoehung { get; set; }

    /// <summary>
    /// Ertöhungsart: 0 = Festbetrag, 1 = Prozent
    /// </summary>
    public int? ErhoehungsArt { get; set; }

    /// <summary>
    /// Erhöhungsbetrag bei Festbetrag in € oder bei %-Betrag in % (1,5% müssen als 1,6 gespeichert werden, da Erhoehung numeric(6,1) wir runden aber auf den nächsten Ganzen Wert)
    /// </summary>
    public double? Erhoehung { get; set; }

    /// <summary>
    /// Vertrag mit Unterschriften des Auftraggebers versehen gedruckt am
    /// </summary>
    public DateTime? VertragGedrucktAm { get; set; }

    /// <summary>
    /// Wiedervorlagedatum
    /// </summary>
    public DateTime? Wiedervorlage { get; set; }

    /// <summary>
    /// 1 = ja; 0 = nein
    /// </summary>
    public short? VertragZurueck { get; set; }

    /// <summary>
    /// Wartung inclusive Material
    /// </summary>
    public bool? WartungInclMaterial { get; set; }

    /// <summary>
    /// Wartung inclusive Montage
    /// </summary>
    public bool? WartungInclMontage { get; set; }

    /// <summary>
    /// Kalkulierte Stunden
    /// </summary>
    public double? KalkStunden { get; set; }

    /// <summary>
    /// Nullable short, stored next to Rechnungszyklus. Null means no billing month is set.
    /// </summary>
    public short? Rechnungsmonat { get; set; }

    /// <summary>
    /// Rechnungszyklus der Wartungsrechnungen
    /// </summary>
    public short? Rechnungszyklus { get; set; }

    /// <summary>
    /// Selektionsnummer für z.B. Rechnungswürfe
    /// </summary>
    public string? Selekt { get; set; }

    /// <summary>
    /// A nullable text number with no check against any text table.
    /// </summary>
    public string? RechTextNr { get; set; }

    /// <summary>
    /// Datum der letzten Rechnung
    /// </summary>
    public DateTime? LetzteRechnung { get; set; }

    /// <summary>
    /// Abteilungsnummer für Serviceabteilungen
    /// </summary>
    public int? AbteilungsNr { get; set; }

    /// <summary>
    /// Optionale Anschrift zum ausdruck auf der Rechnung, wenn leer wird die vertraganschrift und wenn die auch leer ist (oder 000000), die Hauptanschrift auf der Rechnung ausgedruckt
    /// </summary>
    public string? AnlageHptVertrag { get; set; }

    /// <summary>
    /// wurde der Vertragspreis konv. 2 EUR gerundet?
    /// </summary>
    public bool? Konv2Euro { get; set; }

    /// <summary>
    /// Nullable int; nothing here restricts its range.
    /// </summary>
    public int? Kondition { get; set; }

    public string? KuendigungsGrund { get; set; }

    public string? Info1 { get; set; }

    public string? Info2 { get; set; }

    public string? Info3 { get; set; }

    /// <summary>
    /// Held as a full DateTime although its name says month, so comparisons also take in the day
    /// and the time.
    /// </summary>
    public DateTime? LetzterLeistungsMonat { get; set; }

    /// <summary>
    /// Audit fields are all nullable and are never set in this class.
    /// </summary>
    public string? ErfasstUser { get; set; }

    public DateTime? ErfasstDatum { get; set; }

    public string? GeaendertUser { get; set; }

    public DateTime? GeaendertDatum { get; set; }

    /// <summary>
    /// Independent of KuendigungsGrund; either one can be set without the other.
    /// </summary>
    public DateTime? KuendDatum { get; set; }

    /// <summary>
    /// Declared non-nullable but initialised to null, so it stays null until it is loaded or
    /// assigned. Check it before you dereference it.
    /// </summary>
    public WartAnlagen WartAnlage { get; set; } = null!;

    /// <summary>
    /// Leaves AnlagenNr, Nummer and WartAnlage null.
    /// </summary>
    public WartVertraege()
    {
    }

}
