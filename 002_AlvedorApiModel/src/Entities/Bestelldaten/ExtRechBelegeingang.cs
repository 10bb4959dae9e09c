/*
 * An incoming supplier invoice holding the supplier short code and voucher, receipt, service, net
 * due and value dates. It records gross and net amounts as doubles, currency and payment kind, and
 * two cash discount tiers, each with a date, rate and amount. It also carries the release user and
 * date, a status with who set it and when, and optional ids of an approval activity and an archive
 * file revision.
 */
using System;

namespace Alvedor.Api.Model.Entities.Bestelldaten
{
    public partial class ExtRechBelegeingang
    {
        public int Id { get; set; }
        public string AdrKuerzel { get; set; }
        public DateTime? Belegdatum { get; set; }
        public string Rechnungsnummer { get; set; }
        public double? Betrag { get; set; }
        public double? Nettobetrag { get; set; }
        public string WaehrungCode { get; set; }
        public string Sammelrechnung { get; set; }
        public int? Gutschrift { get; set; }
        public string ZahlungsartNr { get; set; }
        public DateTime? Eingangsdatum { get; set; }
        public double? Skontierbetrag { get; set; }
        public DateTime? Leistungsdatum { get; set; }
        public string MandantAlvedorId { get; set; }
        public string Erfasstuser { get; set; }
        public DateTime? Erfasstdatum { get; set; }
        public DateTime? Nettodatum { get; set; }
        public string Barcode { get; set; }
        public int? Ediformat { get; set; }
        public string Kundennr { get; set; }
        public DateTime? Valutadatum { get; set; }
        public DateTime? Freigabedatum { get; set; }
        public string Freigabeuser { get; set; }
        public int? Status { get; set; }
        public DateTime? Skonto1datum { get; set; }
        public DateTime? Skonto2datum { get; set; }
        public double? Skonto1satz { get; set; }
        public double? Skonto2satz { get; set; }
        public double? Skonto1betrag { get; set; }
        public double? Skonto2betrag { get; set; }
        public DateTime? StatusAm { get; set; }
        public string StatusDurch { get; set; }
        public int? FreigabeAktivitaetenId { get; set; }
        /// <summary>
        /// This nullable int matches the int Id of ArchivFilesRevision.
        /// </summary>
        public int? ArchivFilesRevisionId { get; set; }
        public string Infos { get; set; }
    }
}
