/*
 * Declares site-stock queries: bookings for a project, receipts for an installation order limited
 * by count, and existence checks for receipts and consignment stock. A batch check returns a
 * dictionary with string keys for many installation order numbers.
 */
using Alvedor.Api.Service.Dto.Baustellenlager;
using Alvedor.Api.Service.Dto.Result;

namespace Alvedor.Api.Service.Services.Baustellenlager.Contracts
{
    public interface IBaustellenlagerService
    {
        Task<IEnumerable<DtoBaustellenlagerBuchung>> LoadBaustellenlagerBuchungenAsync(string projektnummer);
        Task<IEnumerable<DtoBaustellenlagerBeleg>> LoadBaustellenlagerBelegeZuMontageauftragAsync(string montageauftragnummer, int count);
        Task<bool> BaustellenlagerBelegeVorhandenAsync(string montageauftragnummer);
        Task<bool> KommissionslagerVorhandenAsync(string montageauftragnummer);
        Task<Dictionary<string, DtoResultBase>> BaustellenlagerKommissionslagerBelegeVorhandenAsync(IEnumerable<string> montageauftragnummern);
    }
}
