/*
 * Groups the address, contact and contact-person search hits, and each list starts empty, so
 * enumerating needs no null check unless null is assigned.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Adressen
{
    public class DtoSearchResultAdresse
    {
        public IEnumerable<DtoAdresseDetails> Adressen { get; set; } = new List<DtoAdresseDetails>();
        public IEnumerable<DtoSearchResultKontakt> Kontakte { get; set; } = new List<DtoSearchResultKontakt>();
        public IEnumerable<DtoSearchResultAnsprechpartner> Ansprechpartner { get; set; } = new List<DtoSearchResultAnsprechpartner>();
    }
}
