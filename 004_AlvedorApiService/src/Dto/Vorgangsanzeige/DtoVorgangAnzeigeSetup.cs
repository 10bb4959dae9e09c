/*
 * Bundles the setup data for the process display. It holds the lookup tables that turn stored int
 * codes into text, and the column definitions for its tables. The string keys in the display DTOs'
 * AlvedorFormatType attributes match property names of DtoVorgangAnzeigeLookups.
 */
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige
{
    public class DtoVorgangAnzeigeSetup
    {
        /// <summary>
        /// Lookups is get-only and created with the object, so it is never null. Callers fill its
        /// dictionaries rather than replace it.
        /// </summary>
        public DtoVorgangAnzeigeLookups Lookups { get; } = new();

        /// <summary>
        /// ColumnDefinitions has no initializer, so it stays null until set.
        /// </summary>
        public IEnumerable<DtoColumnDefinitionsContainerBase> ColumnDefinitions { get; set; }
    }

    public class DtoVorgangAnzeigeLookups
    {
        /// <summary>
        /// Each dictionary maps an int code to its display text. It stays null until assigned.
        /// </summary>
        public IDictionary<int, string> ProjektStatus { get; set; }
        public IDictionary<int, string> RegieStatus { get; set; }
        public IDictionary<int, string> Anlageart { get; set; }
        public IDictionary<int, string> AktivitaetVorgangsart { get; set; }
        public IDictionary<int, string> EingangsrechnungStatus { get; set; }
        public IDictionary<int, string> BestellFortschritt { get; set; }
        public IDictionary<int, string> MontageauftragStatus { get; set; }
        public IDictionary<int, string> NachtragStatus { get; set; }
        public IDictionary<int, string> ErzeugungArt { get; set; }
        public IDictionary<int, string> Herkunft { get; set; }
        public IDictionary<int, string> RechnungArt { get; set; }
        public IDictionary<int, string> ZahlungStatus { get; set; }
        public IDictionary<int, string> MahnungStatus { get; set; }
        public IDictionary<int, string> PositionKennzeichen { get; set; }
    }
}
