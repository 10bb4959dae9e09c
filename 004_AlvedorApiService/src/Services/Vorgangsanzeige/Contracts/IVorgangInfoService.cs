/*
 * Public contract that loads a DtoVorgangInfo selected by a VorgangArt together with a vorgangNr.
 */
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

public interface IVorgangInfoService
{
    Task<DtoVorgangInfo> LoadVorgangInfoAsync(VorgangArt vorgangArt, string vorgangNr);
}
