/*
 * Holds one Bieter record of the Preisspiegel area: a string Id, an optional PSProjektId next to
 * its PsProjekt reference, catalog, date and note fields, and the PsPreise rows gathered in
 * Preise. Because of #nullable disable, every reference property may be null without compiler
 * warnings.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Preisspiegel
{
#nullable disable
    public partial class PsBieter
    {
        public PsBieter()
        {
            // Preise starts empty, so a new instance can take prices at once; the setter can still
            // replace it, null included.
            Preise = new HashSet<PsPreise>();
        }

        public string Id { get; set; }
        public int? PSProjektId { get; set; }
        public string Bieter { get; set; }
        public string Katalog { get; set; }
        public DateTime? Datum { get; set; }
        public string UserId { get; set; }
        public string Bemerkung { get; set; }
        public DateTime? AbgabeAm { get; set; }
        public DateTime? AbgegebenAm { get; set; }
        public string AngebotsNr { get; set; }
        public string AnschreibenIndi { get; set; }
        public string Hinweis { get; set; }
        public string Adresskuerzel { get; set; }
        public DateTime? GueltigBis { get; set; }
        public string Rohstoff { get; set; }
        public short? Kennzeichnung { get; set; }

        public PsProjekt Projekt { get; set; }
        public ICollection<PsPreise> Preise { get; set; }
    }
}
