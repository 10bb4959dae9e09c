/*
 * Contact search hit that adds an address to the inherited DtoKontakt fields.
 */
namespace Alvedor.Api.Service.Dto.Adressen
{
    public class DtoSearchResultKontakt : DtoKontakt
    {
        public DtoAdresse Adresse { get; set; }
    }
}
