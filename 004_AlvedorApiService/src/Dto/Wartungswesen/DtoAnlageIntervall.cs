/*
 * Describes an interval of a facility. It has a label and the facility address as a full object,
 * plus only Kuerzel strings for the Rechnung, Hausmeister and Hausverwalter addresses.
 */
using Alvedor.Api.Service.Dto.Adressen;

namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoAnlageIntervall
    {
        public string Bezeichnung { get; set; }

        public string AdresseAnlageKuerzel { get; set; }

        public DtoAdresse AdresseAnlage { get; set; }

        public string AdresseRechnungKuerzel { get; set; }

        public string AdresseHausmeisterKuerzel { get; set; }

        public string AdresseHausverwalterKuerzel { get; set; }

        public string AnlagenSelekt { get; set; }
    }
}
