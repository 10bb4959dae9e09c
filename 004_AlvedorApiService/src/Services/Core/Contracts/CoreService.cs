/*
 * Declares the core setup call, filtered by the requested lookup types and rights. It also exposes
 * the host name, local port, server version and BnwinPath.
 */
using Alvedor.Api.Service.Dto.Core;
using Alvedor.Api.Service.Enums.Core;
using Alvedor.Api.Shared.Dto.Recht;

namespace Alvedor.Api.Service.Services.Core.Contracts
{
    public interface ICoreService
    {
        Task<DtoCoreSetup> GetSetupAsync(LookupType[] lookupTypes, Recht[] rechte);
        string Hostname { get; }
        int LocalPort { get; }
        DtoVersion ServerVersion { get; }
        string BnwinPath { get; }

    }
}
