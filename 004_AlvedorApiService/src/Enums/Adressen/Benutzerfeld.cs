/*
 * The five user fields are numbered explicitly from 1, so default(Benutzerfeld), which is 0,
 * matches no member.
 */
namespace Alvedor.Api.Service.Enums.Adressen
{
    public enum Benutzerfeld
    {
        Benutzerfeld1 = 1,
        Benutzerfeld2 = 2,
        Benutzerfeld3 = 3,
        Benutzerfeld4 = 4,
        Benutzerfeld5 = 5,
    }
}
