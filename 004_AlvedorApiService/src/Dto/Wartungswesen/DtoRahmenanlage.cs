/*
 * An installation base with only a plain, false-by-default active-contract flag added.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public class DtoRahmenanlage : DtoAnlageBase
    {
        public bool AktiverVertragVorhanden { get; set; }
    }
}
