/*
 * Contract for activity searches: SearchAsync takes a full DtoAktivitaetenverwaltungSuche, while
 * CountAsync accepts any DtoSucheBase and returns result counts.
 */
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Aktivitaetenverwaltung;

namespace Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts
{
    public interface IAktivitaetenverwaltungSucheService
    {
        Task<IEnumerable<DtoAktivitaetSearchResult>> SearchAsync(DtoAktivitaetenverwaltungSuche suche);

        Task<DtoAktivitaetSearchResultAnzahlen> CountAsync(DtoSucheBase suche);
    }
}
