using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Alvedor.Api.Service.Security.Contracts;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Validation;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Security;

/// <summary>
/// Claims der Tokens wie beim Standard des Identity-Servers; das Access-Token trägt zusätzlich Benutzername und Personalnummer
/// des Subjects (daraus liest <see cref="BenutzerContext"/> den angemeldeten Benutzer).
/// </summary>
internal class AlvedorClaimService : DefaultClaimsService
{
    private static readonly string[] BenutzerClaims = [SecurityConstants.BenutzernameClaimName, SecurityConstants.PersonalNrClaimName];

    public AlvedorClaimService(IProfileService profile, ILogger<DefaultClaimsService> logger) : base(profile, logger)
    {
    }

    public override async Task<IEnumerable<Claim>> GetAccessTokenClaimsAsync(ClaimsPrincipal subject, Resources resources, ValidatedRequest request)
    {
        // The base list is copied so it can be extended and checked for duplicate claim types.
        var claims = (await base.GetAccessTokenClaimsAsync(subject, resources, request)).ToList();
        // Without a subject (client-credentials requests), the token carries only the base claims.
        if (subject != null)
        {
            // Only username and personnel number are copied, and only types the base has not
            // already added, so no claim type appears twice.
            claims.AddRange(subject.Claims.Where(c => BenutzerClaims.Contains(c.Type) && !claims.Any(a => a.Type == c.Type)));
        }

        return claims;
    }
}
