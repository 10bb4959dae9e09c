/*
 * Holds two installation parameters, each wrapped in the generic DtoValue.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoAnlageParameter
    {
        public DtoValue<string> Monteur { get; set; }

        public DtoValue<int> Abteilungsnummer { get; set; }
    }
}
