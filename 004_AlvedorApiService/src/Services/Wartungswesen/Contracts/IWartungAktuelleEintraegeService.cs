/*
 * Public contract that pages through the current entries of an Anlage by offset and count.
 */
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts;

public interface IWartungAktuelleEintraegeService
{
    Task<IEnumerable<DtoAktuellerEintrag>> LoadAktuelleEintreageAsync(string anlagenNr, int offset, int count);
}
