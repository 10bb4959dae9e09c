/*
 * Auf and Ab share the values 0 and 1, so ToString may print either alias.
 */
namespace Alvedor.Api.Service.Enums
{
    public enum SortierungArt
    {
        Aufsteigend,
        Absteigend,

        // Namen der Aufrufer (Vorgangsanzeige)
        Auf = Aufsteigend,
        Ab = Absteigend
    }
}
