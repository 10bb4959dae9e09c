/*
 * Reads assembly-order headers, their positions and assembly articles from _mandantDbContext and
 * returns them as DTOs built with _mapper. The paged list maps headers inside the database query,
 * then filters and pages them. The single lookup loads one entity through CreateQuery and maps it
 * in memory. Reading positions loads the rows of one order and revision, maps each row, and then
 * runs one more query per row to fill in its barcode.
 */
using System.Linq.Expressions;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Dto.Montageauftrag.Models;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Shared.Dto;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Shared.Helper;
using Alvedor.Api.Shared.Resources.Services;
using Alvedor.Api.Web.GraphQL.Filter;
using Alvedor.Api.Web.GraphQL.Types.Article;
using LinqKit;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Service.Services.Montageauftrag
{
    internal partial class MontageAuftragService : IMontageAuftragService
    {
        public async Task<PaginatedDto<DtoMontageauftrag>> GetMontageauftrag(int? take = null,
            int? skip = null,
            string orderBy = null,
            SortDir? orderDirection = null,
            string filter = null)
        {
            // ProjectTo runs before ApplyQueryFilter, so the filter and orderBy strings act on
            // DtoMontageauftrag members such as OrderNumber, not on entity columns.
            return (await _mandantDbContext.Montageauftraege
                .ProjectTo<DtoMontageauftrag>(_mapper.ConfigurationProvider)
                .ApplyQueryFilter(filter: filter)
                .PaginatedAsync(take: take, skip: skip, orderBy: orderBy, orderDirection: orderDirection)
                .ConfigureAwait(continueOnCapturedContext: false));
        }

        public async Task<ServiceResultDto<DtoMontageauftrag>> GetMontageauftrag(int nummer,
            int revisionsstufe)
        {
            // CreateQuery returns null when no header matches the number and revision. That null
            // still goes through Map and is wrapped by Success, the same way as a found order.
            return ServiceResultHelper.Success(_mapper.Map<DtoMontageauftrag>
                (await CreateQuery(montageauaftrageNummer: nummer, revisionsstufe: revisionsstufe)));
        }

        public async Task<IList<DtoMontageauftragPosition>> ReadMontPositions(
            int montageauftragsNummer,
            int revisionsstufe)
        {
            // Rows are selected by PosUr (the order number) and PosRevision, and sorted by PosOrt,
            // so the result comes back in position order.
            var positions = await _mandantDbContext.MontageauftragsJournalPositionen
                .Where(predicate: mp => mp.PosUr == montageauftragsNummer)
                .Where(predicate: mp => mp.PosRevision == revisionsstufe)
                .OrderBy(keySelector: mp => mp.PosOrt)
                .ToListAsync()
                .ConfigureAwait(continueOnCapturedContext: false);

            var result = new List<DtoMontageauftragPosition>();

            // This revision filter repeats the one already applied in the database, so it keeps
            // every loaded row and their PosOrt order.
            foreach (var position in positions?.Where(predicate: p => p.PosRevision == revisionsstufe))
            {
                var k = new DtoMontageauftragPosition();
                // Maps onto the fresh instance k. Barcode is set afterwards because no map rule
                // above fills it.
                k = _mapper.Map<MontJournPos, DtoMontageauftragPosition>(source: position, destination: k);
                // A PosKoArt of 0 takes the barcode from the service whose Lohn equals PosLohn.
                // Any other value takes it from the article whose ArtNr equals PosMat. If no
                // record matches, Barcode stays null. Each lookup is awaited in turn, so 20
                // positions cost 21 queries in total.
                k.Barcode = position.PosKoArt == 0
                    ? (await _mandantDbContext.Services.FirstOrDefaultAsync(predicate: m => m.Lohn == position.PosLohn)
                        .ConfigureAwait(continueOnCapturedContext: false)
                    )?.SerBarcode
                    : (await _mandantDbContext.Artikels.FirstOrDefaultAsync(predicate: m => m.ArtNr == position.PosMat)
                        .ConfigureAwait(continueOnCapturedContext: false)
                    )?.ArtBarcode;

                result.Add(item: k);
            }

            return result;
        }

        public async Task<IList<DtoMontageartikel>> ReadMontageArticles()
        {
            // Only articles flagged ArtMontageartikel are loaded, sorted by ArtNr. They are then
            // mapped one by one in memory.
            var positions = await _mandantDbContext.Artikels
                .Where(a => a.ArtMontageartikel == true)
                .OrderBy(a => a.ArtNr)
                .ToListAsync()
                .ConfigureAwait(false);

            var result = new List<DtoMontageartikel>();

            if (positions == null) return result;
            foreach (var position in positions)
            {
                var temp = _mapper.Map<DtoMontageartikel>(position);
                result.Add(temp);
            }

            return result;
        }

        /// <summary>
        /// Returns the first header that matches both the number and the revision, or null if none
        /// matches.
        /// </summary>
        private async Task<Montageauftrageskopf> CreateQuery(int montageauaftrageNummer, int revisionsstufe)
        {
            return await _mandantDbContext.Montageauftraege
                .Where(predicate: m => m.Nummer == montageauaftrageNummer)
                .Where(predicate: m => m.Revisionsstufe == revisionsstufe)
                .FirstOrDefaultAsync()
                .ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
