/*
 * Declares loading order settings and the optional activity type id used for deliveries.
 */
using Alvedor.Api.Service.Dto.LieferscheinApp;
namespace Alvedor.Api.Service.Services.Bestellwesen.Contracts
{
    public interface IBestellungEinstellungService
    {
        Task<DtoEinstellungen> LoadEinstellungenAsync();
        Task<int?> LoadAktivitaetenArtIdBeiLieferungAsync();
    }
}
