/*
 * Calendar display size, either none, small or large, with values 0 to 2.
 */
namespace Alvedor.Api.Service.Enums.Dashboard
{
    public enum KalenderAnzeige
    {
        Ohne,
        Klein,
        Gross
    }
}
