/*
 * Identity user with a Guid subject id, a user name and a claims array.
 */
using System;
using System.Security.Claims;

namespace Alvedor.Api.Service.Security.Contracts
{
    public interface IIdentityUser
    {
        Guid SubjectId { get; }
        string Benutzername { get; }
        Claim[] GetClaims();
    }
}
