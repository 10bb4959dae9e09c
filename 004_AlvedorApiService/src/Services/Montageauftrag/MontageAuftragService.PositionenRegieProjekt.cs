/*
 * Replaces the positions stored for a Montagejournal entry and fills them from a project's Regie
 * or project positions. The delete method loads every MontJournPos row of the id, removes them and
 * commits at once. Each write method reads source rows for the Vorgangsnummer, optionally narrowed
 * to a list of position keys, and hands them to SavePositionsAsync with a Verabeitungsart. It then
 * commits with SaveChangesAsync.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Service.Services.MfrConnect;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Montageauftrag
{
    internal partial class MontageAuftragService :
        IMontageAuftragService
    {
        private async Task DeleteExistingPositionenFromMontageauftragAsync(int montJournId)
        {
            _logger.LogTrace("{Method} ({montJournId})", nameof(DeleteExistingPositionenFromMontageauftragAsync), montJournId);

            // The delete is committed on its own, so it stays in effect even if a later write of
            // new positions fails.
            try {
                var existingMontjournpos = await _ctx.MontJournPos
                    .Where(a => a.MontJournId == montJournId)
                    .ToListAsync();
                _ctx.MontJournPos.RemoveRange(existingMontjournpos);
                await _ctx.SaveChangesAsync();
            }
            catch (DbUpdateException ex) {
                // Only DbUpdateException is wrapped; other exceptions from loading or saving
                // propagate unchanged.
                throw new AlvedorInvalidOperationException($"Montageauftragspositionen mit der MontJournId {montJournId} konnten nicht vor-geloescht werden.", ex);
            }
        }

        private async Task WritePositionenRegieWartungsauftragAsync(
            int montJournId,
            string vorgangsnummer,
            string montageauftragsnummer,
            IList<string> druckumfangPositionen)
        {
            _logger.LogTrace("{Method} ({montJournId}, {vorgangsnummer}, {vorgangsnummer}, {druckumfangPositionen})",
                nameof(WritePositionenRegieWartungsauftragAsync), montJournId, vorgangsnummer, montageauftragsnummer, druckumfangPositionen);

            // An empty key list disables the key filter. For example, [] selects every RegiePos
            // row of the Vorgang, while ["10","20"] selects only rows with those PosKey values.
            var postionenVorhanden = druckumfangPositionen.Any();

            var regiepositionen = await _ctx.RegiePos
                .Where(r => r.PosProj == vorgangsnummer)
                .Where(r => !postionenVorhanden || druckumfangPositionen.Contains(r.PosKey))
                .ToListAsync();

            // SaveChangesAsync runs after SavePositionsAsync, so anything that call added to the
            // context is committed in one save.
            await SavePositionsAsync(montJournId, montageauftragsnummer, Verabeitungsart.RegieWartung, regiepositionen);
            await _ctx.SaveChangesAsync();
        }

        private async Task WritePositionenProjektAsync(
            int montJournId,
            string vorgangsnummer,
            string montageauftragsnummer,
            IList<string> druckumfangPositionen)
        {
            _logger.LogTrace("{Method} ({montJournId}, {vorgangsnummer}, {vorgangsnummer}, {druckumfangPositionen})",
                nameof(WritePositionenProjektAsync), montJournId, vorgangsnummer, montageauftragsnummer, druckumfangPositionen);

            // Same key rule as the Regie variant: an empty list takes all project positions of the
            // Vorgang.
            var postionenVorhanden = druckumfangPositionen.Any();

            var projektpositionen = await _ctx.Position
               .Where(r => r.PosProj == vorgangsnummer)
               .Where(r => !postionenVorhanden || druckumfangPositionen.Contains(r.PosKey))
               .ToListAsync();

            // Verabeitungsart.Projekt marks these rows as coming from the Position table rather
            // than from RegiePos.
            await SavePositionsAsync(montJournId, montageauftragsnummer, Verabeitungsart.Projekt, projektpositionen);
            await _ctx.SaveChangesAsync();
        }
    }
}
