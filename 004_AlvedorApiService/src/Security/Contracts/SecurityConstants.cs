/*
 * Holds the claim name strings used for the benutzername and personalnr claims.
 */
namespace Alvedor.Api.Service.Security.Contracts
{
    internal static class SecurityConstants
    {
        public const string BenutzernameClaimName = "benutzername";

        public const string PersonalNrClaimName = "personalnr";
    }
}
