/*
 * Four address choices with implicit values 0 to 3 in declared order.
 */
namespace Alvedor.Api.Service.Dto.Projektampel
{
    public enum AdressAnzeige
    {
        ProjAdr,
        RechAdr,
        BauHrAdr,
        ArchAdr
    }
}
