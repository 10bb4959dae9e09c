/*
 * An image that links back to its group installation.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoGruppenanlagenBild : DtoAnlagenBildBase
    {
        public DtoGruppenanlage Gruppenanlage { get; set; }
    }
}
