/*
 * Extends DtoProjekt with fields tying a project to an installation. These are the installation
 * number, department, category key, sales and clerk names, and an optional main status.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using System;

    using Alvedor.Api.Model.Values;
    using Alvedor.Api.Service.Dto.Projekte;

    public class DtoAnlagenProjekt : DtoProjekt
    {
        public DateTime? ProjAnlage { get; set; }

        public int? AbtNr { get; set; }

        public string KategorieKey { get; set; }

        public string Vertrieb { get; set; }

        public string SachBearb { get; set; }

        /// <summary>
        /// Nullable, so a project can exist without any main status set.
        /// </summary>
        public ProjektHauptstatus? AuftragStatus { get; set; }

        public string AnlagenNummer { get; set; }
    }
}
