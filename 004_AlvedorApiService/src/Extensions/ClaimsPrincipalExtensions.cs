using System.Security.Claims;
using Alvedor.Api.Service.Security.Contracts;

namespace Alvedor.Api.Service.Extensions;

/// <summary>
/// Only the claim name is matched; if several such claims exist, the first one wins.
/// </summary>
internal static class ClaimsPrincipalExtensions
{
    /// <summary>Das Anmeldekürzel aus dem Claim "benutzername" des Tokens (leer, wenn es fehlt).</summary>
    public static string GetAnmeldekuerzel(this ClaimsPrincipal principal)
        => principal.FindFirst(SecurityConstants.BenutzernameClaimName)?.Value ?? string.Empty;
}
