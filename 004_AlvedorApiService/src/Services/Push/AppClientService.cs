using System;
using Alvedor.Api.Model.Values.Push;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Push.Contracts;

namespace Alvedor.Api.Service.Services.Push;

/// <summary>
/// Die App des angemeldeten Clients: die Client-Id des Tokens benennt sie (z. B. "mobiler-monteur"); sonst die bnApp.
/// </summary>
internal class AppClientService : IAppClientService
{
    private readonly IBenutzerContext _benutzerContext;

    public AppClientService(IBenutzerContext benutzerContext)
    {
        _benutzerContext = benutzerContext;
    }

    /// <summary>
    /// Hyphens are removed and case is ignored so that a client id can match a member name.
    /// IsDefined rejects numeric strings that parse to undefined values. A null client id falls
    /// back to BnApp.
    /// </summary>
    public AppClientId GetAppClientId()
        => Enum.TryParse((_benutzerContext.ClientId ?? string.Empty).Replace("-", string.Empty), true, out AppClientId appClientId)
           && Enum.IsDefined(appClientId)
            ? appClientId
            : AppClientId.BnApp;
}
