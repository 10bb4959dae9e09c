/*
 * Contact-person search hit that adds an address to the inherited fields.
 */
namespace Alvedor.Api.Service.Dto.Adressen
{
    public class DtoSearchResultAnsprechpartner : DtoAnsprechpartner
    {
        public DtoAdresse Adresse { get; set; }
    }
}
