/*
 * Extends the physical facility base with a fuel type, a group key, image and project collections,
 * and information about the next service and the next assignment.
 */
using System;

namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoAnlage : DtoPhysicalAnlageBase
    {
        /// <summary>
        /// Both collections start as empty HashSets, so a new instance has empty collections rather
        /// than null; the public setters can still replace them.
        /// </summary>
        public DtoAnlage()
        {
            Bilder = new System.Collections.Generic.HashSet<DtoAnlagenBild>();
            Projekte = new System.Collections.Generic.HashSet<DtoAnlagenProjekt>();
        }

        public string Brennstoffart { get; set; }

        public string KeyGruppenanlage { get; set; }

        public System.Collections.Generic.IEnumerable<DtoAnlagenBild> Bilder { get; set; }

        public System.Collections.Generic.IEnumerable<DtoAnlagenProjekt> Projekte { get; set; }

        public DateTime? NaechsteWartungFaelligAm { get; set; }

        public string NaechsteWartungInfo { get; set; }

        public string NaechsterEinsatzInfos { get; set; }

        public int? NaechsterEinsatzAusfuehrenBei { get; set; }
    }
}
