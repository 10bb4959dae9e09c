/*
 * Stores two dashboard preferences: whether activity details are shown and which calendar display
 * mode is used.
 */
using Alvedor.Api.Service.Enums.Dashboard;

namespace Alvedor.Api.Service.Dto.Dashboard
{
    public class DtoDashboardEinstellung
    {
        public bool AktivitaetenDetails { get; set; }
        public KalenderAnzeige KalenderAnzeige { get; set; }
    }
}
