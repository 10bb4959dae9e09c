using System.Threading.Tasks;
using Alvedor.ElasticSearch.Library.Model.Dto.Config;

namespace Alvedor.ElasticSearch.Library.Services.Contracts
{
    /// <summary>
    /// Example for ChangeDiskWatermarksAsync: a flood_stage of 95% gives high 90% and low 85%.
    /// </summary>
    public interface IManagementService
    {
        Task ChangePasswordAsync(string username, string password);

        /// <summary>
        /// Ändert die Disk Watermark cluster settings (persistent).
        /// - flood_stage muss immer gesetzt sein
        /// - high wird automatisch auf flood_stage - 5% gesetzt
        /// - low wird automatisch auf high - 5% gesetzt
        /// </summary>
        Task ChangeDiskWatermarksAsync(DtoDiskWatermarkConfig config);
    }
}
