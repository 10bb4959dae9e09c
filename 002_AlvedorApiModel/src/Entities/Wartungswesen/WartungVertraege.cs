/*
 * Maintenance contract record implementing IWartungVertrag, made only of properties. It covers
 * contract and plant numbers, the period, amount and price-increase settings, the invoicing cycle,
 * cancellation data, ten user fields, audit stamps and status. WartungVertraegeAnlage,
 * WartungVertraegeGruppenanlage and WartungVertraegeRahmenanlage derive from it, and each adds an
 * Anlage property of a different type.
 */
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Wartungswesen
{
    public partial class WartungVertraege : IWartungVertrag
    {
        public int Id { get; set; }
        public string VertragsNr { get; set; }
        public string AnlagenNummer { get; set; }
        public Anlagenart Anlagenart { get; set; }
        public string Bezeichnung { get; set; }
        public string Beschreibung { get; set; }
        public string Text { get; set; }
        public DateTime? Datum { get; set; }
        public DateTime? Beginn { get; set; }
        public DateTime? Ende { get; set; }
        /// <summary>
        /// BetragZuvor and LetztePreisAenderung sit beside Betrag, but this class does not update
        /// them when Betrag changes.
        /// </summary>
        public decimal? Betrag { get; set; }
        public decimal? BetragZuvor { get; set; }
        public DateTime? LetztePreisAenderung { get; set; }
        public DateTime? NaechstePreisErhoehung { get; set; }
        public int? IntervalErhoehung { get; set; }
        public int? ErhoehungsArt { get; set; }
        public decimal? Erhoehung { get; set; }
        public DateTime? VertragGedrucktAm { get; set; }
        public bool? VertragZurueck { get; set; }
        public decimal? KalkStunden { get; set; }
        public int? Rechnungsmonat { get; set; }
        public int? Rechnungszyklus { get; set; }
        public string Selekt { get; set; }
        public DateTime? LetzteRechnung { get; set; }
        /// <summary>
        /// AbteilungsNr is not nullable and reads 0 until set.
        /// </summary>
        public int AbteilungsNr { get; set; }
        public int? Kondition { get; set; }
        public string KuendigungsGrund { get; set; }
        public DateTime? KuendigungsDatum { get; set; }
        public DateTime? LetzterLeistungsMonat { get; set; }
        /// <summary>
        /// The ten Benutzerfeld strings carry no checks or meaning in this class.
        /// </summary>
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
        /// <summary>
        /// Non-nullable members read their defaults until set: false for the bools,
        /// DateTime.MinValue for ErfasstDatum, and the zero value of VertragStatusArt for Status.
        /// </summary>
        public bool AutomatischeErhoehungAktiv { get; set; }
        public DateTime ErfasstDatum { get; set; }
        public string ErfasstUser { get; set; }
        public DateTime? GeaendertDatum { get; set; }
        public string GeaendertUser { get; set; }
        public VertragStatusArt Status { get; set; }
        public bool AbrechnungNachErbrachterLeistung { get; set; }
        public string Auftragsnummer { get; set; }
        public string ExterneAuftragsnummer { get; set; }
    }
}
