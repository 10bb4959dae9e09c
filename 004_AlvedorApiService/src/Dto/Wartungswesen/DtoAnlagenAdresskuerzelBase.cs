/*
 * Holds the two address keys shared by every derived key set.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoAnlagenAdresskuerzelBase
    {
        public string AdresseAnlageKuerzel { get; set; }

        public string AdresseRechnungKuerzel { get; set; }
    }
}
