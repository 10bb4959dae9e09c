/*
 * An image record that also links to its full installation object.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoAnlagenBild : DtoAnlagenBildBase
    {
        public DtoAnlage Wartungsanlage { get; set; }
    }
}
