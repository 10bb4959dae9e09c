/*
 * Deletes attachment rows of one assembly journal from MontJournBase64Items. One method deletes
 * every row whose UebertragungsArt is not 1, and the other deletes every row of a given AnhangArt.
 * Both read only the matching ids, turn them into id-only entities marked for removal, and write
 * all deletions in a single SaveChangesAsync call.
 */
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal class MobilerMonteurAnhangService : IMobilerMonteurAnhangService
    {
        private readonly ILogger<MobilerMonteurAnhangService> _logger;
        private readonly IAlvedorContext                          _ctx;


        public MobilerMonteurAnhangService(ILogger<MobilerMonteurAnhangService> logger, IAlvedorContext ctx)
        {
            _logger = logger;
            _ctx    = ctx;
        }


        public async Task DeleteAllMobilerMonteurAnhaengeExceptOneWayAsync(int montJournId)
        {
            _logger.LogTrace("{Method} ({importInfo})", nameof(DeleteAllMobilerMonteurAnhaengeExceptOneWayAsync), montJournId);

            // Only the Id column is selected, so the other columns of the matching rows are never
            // read.
            var anhaengeToDelete = await _ctx.MontJournBase64Items
                                             .Where(m => (m.MontJournId == montJournId) && (m.UebertragungsArt != 1))
                                             .Select(m => m.Id)
                                             .ToListAsync();
            // When no row matches, the method returns before SaveChangesAsync and nothing is
            // written.
            if (!anhaengeToDelete.Any()) return;
            // Each stub holds only the key. RemoveRange marks it Deleted, and EF Core deletes by
            // primary key, so the other properties can stay unset.
            var anhaengeToDeleteAsEntities = anhaengeToDelete.Select(anhangId => new MontJournBase64Items { Id = anhangId });
            _ctx.MontJournBase64Items.RemoveRange(anhaengeToDeleteAsEntities);
            await _ctx.SaveChangesAsync();
        }


        public async Task DeleteAnhangArtAsync(int montJournId, AnhangArt anhangArt)
        {
            _logger.LogTrace("{Method} ({importInfo}, {anhangArt})", nameof(DeleteAnhangArtAsync), montJournId, anhangArt);

            // The enum is compared against the Art column by its numeric value, cast to int? for
            // the comparison.
            var anhaengeToDelete = await _ctx.MontJournBase64Items
                                             .Where(m => (m.MontJournId == montJournId) && (m.Art == (int?)anhangArt))
                                             .Select(m => m.Id)
                                             .ToListAsync();
            if (!anhaengeToDelete.Any()) return;
            var anhaengeToDeleteAsEntities = anhaengeToDelete.Select(anhangId => new MontJournBase64Items { Id = anhangId });
            _ctx.MontJournBase64Items.RemoveRange(anhaengeToDeleteAsEntities);
            await _ctx.SaveChangesAsync();
        }
    }
}
