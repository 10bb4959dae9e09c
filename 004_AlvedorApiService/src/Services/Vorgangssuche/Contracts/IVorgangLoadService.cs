/*
 * Internal contract that loads search result DTOs for a set of string keys, scoped by a
 * Bezugsziel.
 */
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Services.Vorgangssuche.Contracts;

internal interface IVorgangLoadService
{
    Task<IEnumerable<DtoVorgangSucheErgebnisBase>> LoadAsync(IEnumerable<string> keys, Bezugsziel bezugsziel);
}
