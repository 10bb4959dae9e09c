/*
 * Declares loading the dashboard setup and tile info, and saving settings for a grunddatenId,
 * which returns a long.
 */
using Alvedor.Api.Service.Dto.Dashboard;

namespace Alvedor.Api.Service.Services.Dashboard.Contracts
{
    public interface IDashboardService
    {
        Task<DtoDashboardSetup> GetSetupAsync();

        Task<DtoKachelInfo> LoadKachelInfoAsync();
        Task<long> SaveEinstellungenAsync(long grunddatenId, DtoDashboardEinstellung einstellungen);
    }
}
