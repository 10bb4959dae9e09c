/*
 * Order status values with fixed numbers 0 to 4. Renumbering them would change what existing
 * integers mean.
 */
namespace Alvedor.Api.Model.Values
{
    public enum RegieAuftragStatus
    {
        Erhalten = 0,
        OhneRechnung = 1,
        Abgeschlossen = 2,
        NichtErhalten = 3,
        NochNichtVergeben = 4
    }
}
