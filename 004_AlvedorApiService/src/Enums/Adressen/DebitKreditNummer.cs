/*
 * Nine numbering schemes with implicit values 0 to 8, so inserting a member shifts every later
 * value.
 */
namespace Alvedor.Api.Service.Enums.Adressen
{
    public enum DebitKreditNummer
    {
        Dk5Stellig,
        Dk6Stellig,
        Dk7Stellig,
        Dk8Stellig,
        Dk9Stellig,
        Fortlaufend,
        Datev,
        Datev6,
        Datev7,
    }
}
