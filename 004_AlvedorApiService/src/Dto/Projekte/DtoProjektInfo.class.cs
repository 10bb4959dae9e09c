/*
 * Flat project detail record combining master data, dates, main status, department, category and
 * qualification, responsible people, four addresses and three overhead values. Nested parts are
 * separate DTO types (DtoAbteilung, DtoKategorie, DtoAdresse), so each can be filled or left null
 * independently of the plain fields.
 */
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Model.Values;
using System;

namespace Alvedor.Api.Service.Dto.Projekte
{
    public class DtoProjektInfo
    {
        /// <summary>
        /// default! only silences the nullable warning; the string is still null until assigned, so
        /// whoever builds this record must set it.
        /// </summary>
        public string Projektnummer { get; set; } = default!;
        public string Bezeichnung { get; set; }
        public DateTime AnlageDatum { get; set; }
        public DateTime? Beginn { get; set; }
        public DateTime? Fertigstellung { get; set; }
        public ProjektHauptstatus Status { get; set; }
        public DtoAbteilung Abteilung { get; set; }
        public string ExterneAuftragsnummer { get; set; }
        public DtoKategorie Kategorie { get; set; }
        /// <summary>
        /// Qualifikation reuses the category DTO type, so it has the same key and text shape as
        /// Kategorie.
        /// </summary>
        public DtoKategorie Qualifikation { get; set; }
        public string Sachbearbeiter { get; set; }
        public string Vertrieb { get; set; }
        public string Auftraggeber { get; set; }
        public bool Direktlieferung { get; set; }
        public string Zusatzfeld1 { get; set; }
        public string Zusatzfeld2 { get; set; }
        public string Zusatzfeld3 { get; set; }

        public DtoAdresse ProjektAdresse { get; set; }
        public DtoAdresse RechnungAdresse { get; set; }
        public DtoAdresse BauherrAdresse { get; set; }
        public DtoAdresse ArchitektAdresse { get; set; }

        /// <summary>
        /// Overhead values per cost kind (material, external services, labour), held as decimal so
        /// base-10 amounts are stored exactly.
        /// </summary>
        public decimal GemeinkostenMaterial { get; set; }
        public decimal GemeinkostenFremdleistung { get; set; }
        public decimal GemeinkostenLohn { get; set; }
    }
}
