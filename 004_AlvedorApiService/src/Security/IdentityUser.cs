using System;
using System.Globalization;
using System.Security.Claims;
using Alvedor.Api.Service.Security.Contracts;

namespace Alvedor.Api.Service.Security;

/// <summary>
/// Angemeldeter Benutzer für den Identity-Server; seine Claims werden am Subject gespeichert.
/// </summary>
internal class IdentityUser : IIdentityUser
{
    public Guid SubjectId { get; set; }
    public string Benutzername { get; set; }
    public int PersonalNr { get; set; }

    /// <summary>
    /// Benutzername must be set, because a Claim with a null value throws. PersonalNr is formatted
    /// culture-invariant so the value parses back the same on any server.
    /// </summary>
    public Claim[] GetClaims() =>
    [
        new Claim(SecurityConstants.BenutzernameClaimName, Benutzername),
        new Claim(SecurityConstants.PersonalNrClaimName, PersonalNr.ToString(CultureInfo.InvariantCulture))
    ];
}
