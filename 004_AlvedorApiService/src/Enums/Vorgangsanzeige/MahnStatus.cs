/*
 * Four dunning levels, where Stufe1 is 0, so stage n has the value n minus 1.
 */
namespace Alvedor.Api.Service.Enums.Vorgangsanzeige
{
    public enum MahnStatus
    {
        Stufe1,
        Stufe2,
        Stufe3,
        Stufe4
    }
}
