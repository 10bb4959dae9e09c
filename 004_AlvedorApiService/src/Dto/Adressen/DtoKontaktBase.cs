/*
 * Basic contact fields, where KontaktId starts at -1 rather than 0 when it is not set.
 */
using Alvedor.Api.Model.Values.Adresse;

namespace Alvedor.Api.Service.Dto.Adressen
{
    public class DtoKontaktBase
    {
        public Kontaktart? Kontaktart { get; set; }
        public string Kontakt { get; set; }
        public string KontaktName { get; set; }
        public int KontaktId { get; set; } = -1;
    }
}
