/*
 * Internal contract that loads a DtoVorgangInfo for a single vorgangNr string.
 */
using Alvedor.Api.Service.Dto.Vorgangsanzeige;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

internal interface IVorgangInfoBase
{
    Task<DtoVorgangInfo> LoadVorgangInfoAsync(string vorgangNr);
}
