/*
 * Groups five small partial classes around project data; ProjektAdressen, ProjektInfo and
 * ProjektNachtrag carry a ProjNr, and ProjektNachtrag also holds a Projekt reference, while
 * ProjektStatus and RaumbuchVerzeichnisStrukturProjekt stand alone. The #nullable disable above
 * the namespace covers every class in the file.
 */
using System;

#nullable disable

namespace Alvedor.Api.Model.Entities.Projekt
{
    public partial class ProjektAdressen
    {
        public long AdressId { get; set; }

        public string ProjNr { get; set; }

        public string AdrNrGes { get; set; }

        public string Bemerkung { get; set; }
    }

    public partial class ProjektInfo
    {
        public string ProjInfoId { get; set; }

        public string ProjNr { get; set; }

        public string InfoType { get; set; }

        public string Info { get; set; }
    }

    public partial class ProjektNachtrag
    {
        public string ProjNachtragId { get; set; }

        public string ProjNr { get; set; }
        public Projekt Projekt { get; set; }


        /// <summary>
        /// Nachtrag is a non-nullable int, so an unset value reads as 0.
        /// </summary>
        public int Nachtrag { get; set; }

        /// <summary>
        /// The enum is written as Values.Projekt because inside this namespace the bare name
        /// Projekt resolves to the Projekt class; an unset Status holds the enum's zero value.
        /// </summary>
        public Values.Projekt.NachtragStatus Status { get; set; }

        public string Bemerkung { get; set; }

        public string Beauftragt { get; set; }

        public string UserErfasst { get; set; }

        public DateTime? DatumErfasst { get; set; }

        public string Hinweis { get; set; }

        public DateTime? DatumBeauftragt { get; set; }
    }

    public partial class ProjektStatus
    {
        public long Id { get; set; }

        public int? ProjektStatusId { get; set; }

        public string ProjektStatusText { get; set; }

        public string Textfarbe { get; set; }

        public int? SortIndex { get; set; }
    }

    public partial class RaumbuchVerzeichnisStrukturProjekt
    {
        public long IdVz { get; set; }

        public string MaskeVorgangsnummer { get; set; }

        public int? ParentId { get; set; }

        public string RaumbuchKey { get; set; }

        public string RaumbuchKeyGes { get; set; }

        public string RaumbuchBez { get; set; }

        public byte[] Picture { get; set; }
    }
}
