/*
 * Declares loading all Geraete, all Geraetegruppen, and the Geraete issued to one personalNr.
 */
using Alvedor.Api.Service.Dto.Geraet;
using Alvedor.Api.Service.Services.Geraet.Contracts;

namespace Alvedor.Api.Service.Services.Geraet.Contracts
{
    public interface IGeraetService
    {
        Task<IEnumerable<DtoGeraet>> LoadGeraeteAsync();
        Task<IEnumerable<DtoGeraetegruppe>> LoadGeraetegruppenAsync();
        Task<IEnumerable<DtoGeraetAusgegeben>> LoadAusgegebeneGeraeteAsync(int personalNr);
    }
}
