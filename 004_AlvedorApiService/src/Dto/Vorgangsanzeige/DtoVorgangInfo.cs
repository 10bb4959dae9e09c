/*
 * Holds header data of one process. It gives the process kind and number, the client, an external
 * order number and the detailed billing address.
 */
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige
{
    public class DtoVorgangInfo
    {
        public VorgangArt Vorgangsart { get; set; }
        public string Vorgangsnummer { get; set; }
        public string Auftraggeber { get; set; }
        public string ExterneAuftragNr { get; set; }
        public DtoAdresseDetails RechnungAdresse { get; set; }
    }
}
