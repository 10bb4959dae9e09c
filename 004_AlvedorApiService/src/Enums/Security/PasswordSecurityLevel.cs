/*
 * The levels rise in strength from TooShort at 0, so a comparison such as level >= Ok orders them
 * correctly.
 */
namespace Alvedor.Api.Service.Enums.Security
{
    public enum PasswordSecurityLevel
    {
        TooShort = 0,
        Weak,
        Ok,
        Strong,
    }
}
