/*
 * Contract for activity Arten. It loads them as DtoArt, as DtoArtBase or as option items, resolves
 * a Bezeichnung from a nullable Art id, and offers EnsureArtAsync checks that take a DTO, an id or
 * a DtoValue.
 */
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Aktivitaeten;

namespace Alvedor.Api.Service.Services.Aktivitaet.Contracts
{
    public interface IAktivitaetenArtService
    {
        Task<IEnumerable<DtoArt>> LoadArtenAsync();

        Task<string> GetBezeichnungByArtId(int? artId);

        Task EnsureArtAsync(DtoArtBase art);

        Task EnsureArtAsync(int? artId);

        /// <summary>
        /// A plain int argument binds to this overload rather than the int? one, because int to int
        /// is a better conversion than int to int?.
        /// </summary>
        Task EnsureArtAsync(int artId, bool ignoreTerminAktivitaet = false);

        Task EnsureArtAsync(DtoValue<int> artId, bool ignoreTerminAktivitaet = false);

        /// <summary>
        /// This overload of LoadArtenAsync returns option items pairing int keys with DtoArtBase
        /// values instead of DtoArt objects.
        /// </summary>
        Task<IEnumerable<IOptionItem<int, DtoArtBase>>> LoadArtenAsync(bool ohneTerminArten);

        Task<IEnumerable<DtoArtBase>> LoadBaseArtenAsync();

        /// <summary>
        /// Lade die Aktivitätenart und gib eine <see cref="DtoArtBase"/> zurück
        /// </summary>
        /// <param name="artId">Id der Art</param>
        /// <returns></returns>
        Task<DtoArtBase> LoadArtAsync(int artId);
    }
}
