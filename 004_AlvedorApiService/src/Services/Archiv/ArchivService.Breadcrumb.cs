/*
 * Counts the archive headers linked to a reference and builds a breadcrumb trail of archive
 * directories. CountHeaderAsync gathers header IDs from two queries: direct matches on header
 * fields, and matches through relation rows. It then merges and deduplicates them before counting.
 * GetBreadcrumbForVerzeichnisIdAsync climbs from a directory through its parents by recursion,
 * appending each level to one shared list, so the trail runs from the given directory up to the
 * root.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv
{
    internal partial class ArchivService : IArchivService
    {
        public async Task<int> CountHeaderAsync(Bezugsart bezugsart, string bezugsnummer)
        {
            int result;
            _logger.LogTrace("{Method}({bezugsart}, {bezugsnummer})", nameof(CountHeaderAsync), bezugsart, bezugsnummer);

            // direkt angesprochene
            var headerIds1 = await _ctx.ArchivHeader
                .TagWith("Direkt angesprochene ArchivHeader")
                .Where(h =>
                    h.Geloescht == false &&
                    (
                        (h.HVorgangsNr == bezugsnummer && h.HVorgangsArt == bezugsart) ||
                        (h.HBezugsNr1 == bezugsnummer && h.HBezugsArt1 == bezugsart) ||
                        (h.HBezugsNr2 == bezugsnummer && h.HBezugsArt2 == bezugsart) ||
                        h.HAdrNrGes1 == bezugsnummer ||
                        h.HAdrNrGes2 == bezugsnummer ||
                        h.HAdrNrGes3 == bezugsnummer
                    )
                )
                .Select(h => h.Id)
                .ToListAsync();

            // mittels "Weitere Bezuege" angesprochene, nun auch die Parent-Header finden ...
            var headerIds2 = await _ctx.ArchivRelations
                .TagWith("Mittels Weitere Bezuege angesprochene ArchivHeader")
                .Where(r => r.ArchivHeaderId != null)
                .Where(r => r.ArchivHeader!.Geloescht == false)
                .Where(r => r.BezugsArt == bezugsart && r.BezugsNr == bezugsnummer)
                .Select(r => r.ArchivHeaderId!.Value)
                .ToListAsync();

            // Distinct makes a header found by both queries, or by several relation rows, count
            // once; for example, IDs [3, 5] and [5, 5, 9] give 3.
            result = headerIds1.Concat(headerIds2).Distinct().Count();

            return result;
        }

        /// <summary>
        /// Callers normally omit broadcrumlist; the recursion passes the same list down so that
        /// every level appends to it.
        /// </summary>
        public async Task<IEnumerable<DtoArchivBreadcrumb>> GetBreadcrumbForVerzeichnisIdAsync(int verzeichnisId, List<DtoArchivBreadcrumb>? broadcrumlist = null)
        {
            List<DtoArchivBreadcrumb> result;

            _logger.LogTrace("{Method} ({verzeichnisId}, {broadcrumlist})", nameof(GetBreadcrumbForVerzeichnisIdAsync), verzeichnisId, broadcrumlist);


            broadcrumlist ??= new List<DtoArchivBreadcrumb>();

            var item = await _ctx.ArchivVerzeichnis
                .Where(v => v.Id == verzeichnisId)
                .Select(v => new { Id = v.Id, Bezeichnung = v.Bezeichnung, ParentId = v.ParentId })
                .FirstOrDefaultAsync();

            if (item != null)
            {
                broadcrumlist.Add(new DtoArchivBreadcrumb
                {
                    Id = item.Id,
                    Bezeichnung = item.Bezeichnung
                });

                // A ParentId of null or 0 marks the root directory and ends the recursion.
                if (item.ParentId == null || item.ParentId == 0)
                {
                    result = broadcrumlist;
                }
                else
                {
                    // The return value is not needed, since the recursive call has already
                    // appended to broadcrumlist.
                    await GetBreadcrumbForVerzeichnisIdAsync(item.ParentId!.Value, broadcrumlist);
                    result = broadcrumlist;
                }

            }
            else
            {
                // Only an unknown starting ID yields an empty result; an unknown parent further up
                // still returns the entries gathered so far.
                result = [];
            }

            return result;
        }
    }
}
