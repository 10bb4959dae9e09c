/*
 * Read-only view of the current user: the login short name, tenant, authentication state,
 * personnel number, granted scopes and client id, plus an admin user name constant.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace Alvedor.Api.Service.Security.Contracts
{
    public interface IBenutzerContext
    {
        const string ADMIN_BENUTZERNAME = "ADMIN";

        string Anmeldekuerzel { get; }
        string Mandant { get; }
        bool IsAuthenticated { get; }
        int Personalnummer { get; }
        IEnumerable<string> Scopes { get; }
        string ClientId { get; }
    }
}
