/*
 * Declares the public contract that loads DtoRegiePosition entries for a wartauftragNummer and
 * DtoGeraet entries for an anlagenNr.
 */
using Alvedor.Api.Service.Dto.MyTga;
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Services.MyTga.Contracts;

public interface IWartungService
{
    Task<IEnumerable<DtoRegiePosition>> LoadWartungPositionenAsync(string wartauftragNummer);

    Task<IEnumerable<DtoGeraet>> LoadGeraeteAsync(string anlagenNr);
}
