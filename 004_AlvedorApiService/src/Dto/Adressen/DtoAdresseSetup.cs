/*
 * Carries the address module's start-up settings: two switches and a Lookups object of id-to-text
 * tables. Lookups is created up front, but each of its six tables stays null until something fills
 * it.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Adressen
{
    public class DtoAdresseSetup
    {
        public bool AlternativeAdressansicht { get; set; }
        public bool ElasticSearchAktiv { get; set; }
        public DtoAdresseLookups Lookups { get; set; } = new();
    }

    public class DtoAdresseLookups
    {
        public IDictionary<int, string> Adressarten { get; set; }
        public IDictionary<int, string> Kontaktarten { get; set; }
        public IDictionary<int, string> KontaktartTypen { get; set; }
        public IDictionary<int, string> Sperrvermerk { get; set; }
        public IDictionary<int, string> BenutzerfeldBezeichnungen { get; set; }
        public IDictionary<int, string> GeoCodingErrorCodes { get; set; }
    }
}
