/*
 * Lists the archive entries of one directory page by page, with an optional search term, reference
 * filter and document type filter. The caller's right on the directory is checked first. With a
 * search term and the Elasticsearch archive active, the search engine finds and ranks the matches,
 * and the matching headers are then loaded from the database. Otherwise the database query does
 * the filtering, sorting and paging. Both paths end in LoadArchivEintraegeAsync, which turns the
 * headers into entries.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;
using Alvedor.ElasticSearch.Library.Model.Dto.Suchergebnis;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Alvedor.ElasticSearch.Library.Services.Contracts;

namespace Alvedor.Api.Service.Services.Archiv
{
    internal partial class ArchivService : IArchivService
    {
        public async Task<IEnumerable<DtoArchivEintrag>> LoadDateienByVerzeichnisIdAsync(Bezugsart? bezugsart, Anlagenart? bezugsartAnlage, string bezugsnummer, string dokumentTyp, int verzeichnisId, int offset, int count, string searchterm)
        {
            this._logger.LogTrace("{Method} ({bezugsart}, {bezugsartAnlage}, {bezugsnummer}, {dokumentTyp}, {verzeichnisId}, {offset}, {count}, {searchterm})", "LoadDateienByVerzeichnisIdAsync", bezugsart, bezugsartAnlage, bezugsnummer, dokumentTyp, verzeichnisId, offset, count, searchterm);
            // The directory right, cast to int, must reach AnzahlSuchergebnisse; below that the
            // caller gets an empty list rather than an exception.
            if ((int)await this._archivRechtService.GetVerzeichnisrechtAsync(verzeichnisId) < AnzahlSuchergebnisse)
                return new List<DtoArchivEintrag>();
            // Stays null when there is no search term, which tells the database filter further
            // down to accept any header that has a folder.
            IEnumerable<int>? valideOrdnerIds = null;
            if (!string.IsNullOrWhiteSpace(searchterm))
                valideOrdnerIds = await this._archivRechtService.GetAllVerzeichnisrechteIdsAsync();
            List<ArchivHeader> headers;
            if (!string.IsNullOrWhiteSpace(searchterm) && this._elasticSearchServiceFactory.IsElasticSearchArchivAktiv)
            {
                ISearchService searchService = await this._elasticSearchServiceFactory.CreateSearchServiceAsync();
                DtoSuchergebnisContainer<DtoArchiv> results;
                DtoSearchParameterArchiv parameter = new DtoSearchParameterArchiv()
                {
                    Offset = offset,
                    Count = count,
                    Suchbegriff = searchterm,
                    Einschraenkung = new DtoArchivCondition()
                    {
                        OcrSearch = true,
                        OrdnerIds = valideOrdnerIds
                    }
                };
                // A reference filter is added only when both the reference kind and a non-empty
                // number are given; a kind without a number is ignored.
                if (bezugsart.HasValue && !string.IsNullOrEmpty(bezugsnummer))
                {
                    parameter.Einschraenkung.Bezuege = new List<DtoArchivConditionBezug>
                    {
                        new DtoArchivConditionBezug()
                        {
                            // When bezugsartAnlage is null, BezugArtWartung falls back to 2.
                            BezugArt = (int)bezugsart.Value,
                            BezugNummer = bezugsnummer,
                            BezugArtWartung = (int?)bezugsartAnlage ?? 2
                        }
                    };
                }
                if (!string.IsNullOrEmpty(dokumentTyp))
                    parameter.Einschraenkung.DokumentTypen = [dokumentTyp];
                try
                {
                    // Offset and count are applied by the search engine in this branch, so the
                    // database load below is not paged again.
                    results = await searchService.SearchAsync<DtoArchiv, ArchivFelder, DtoArchivCondition>(parameter);
                }
                catch (Exception ex)
                {
                    // Any search failure is rethrown as AlvedorInvalidOperationException, keeping
                    // the original as the inner exception.
                    throw new AlvedorInvalidOperationException(ex.Message, ex);
                }
                if (results.Total == 0L)
                    return Array.Empty<DtoArchivEintrag>();
                var sortingDirectory = new Dictionary<int, double>();
                foreach (var suchergebnis in results.Treffer)
                {
                    // TryAdd keeps the first score for a header id, so a header matched by several
                    // hits is counted once.
                    sortingDirectory.TryAdd(suchergebnis.Ergebnis.ArchivHeaderId, suchergebnis.Score);
                }
                // Contains on the key collection becomes an IN filter, so only headers found by
                // the search are loaded, with their files.
                headers = await this._ctx.ArchivHeader.Include(h => h.Files).Where(h => sortingDirectory.Keys.Contains(h.Id)).ToListAsync();
                // The database returns rows in no set order, so the search scores restore the
                // ranking. For example, scores 3.2 for id 7 and 5.1 for id 4 give the order 4, 7.
                headers = headers.OrderByDescending(header => sortingDirectory[header.Id]).ToList();
            }
            else
            {
                ArchivSortierung archivSortierung = (await this._archivEinstellungService.LoadEinstellungenAsync()).Grunddaten.ArchivFilter.ArchivSortierung;
                IQueryable<ArchivHeader> queryable = this._ctx.ArchivHeader.WhereArchivHeadersVerzeichnisId(verzeichnisId).WhereArchivHeadersBezuege(bezugsart, bezugsnummer, bezugsartAnlage).WhereArchivHeadersSearchterm(searchterm);
                // When valideOrdnerIds is set, a header with OrdnerId 12 is kept only if 12 is in
                // that list; headers without a folder are always dropped.
                queryable = queryable.Where(h => valideOrdnerIds != null ? h.OrdnerId != null && valideOrdnerIds.Contains((int)h.OrdnerId) : h.OrdnerId != null);
                // Sorting happens before Skip and Take so that pages follow the configured archive
                // order.
                headers = await queryable.Where(h => string.IsNullOrEmpty(dokumentTyp) || h.DokumentTyp == dokumentTyp).Include(a => a.Files).SortArchivHeaders(archivSortierung).Skip(offset).Take(count).ToListAsync();
            }
            return await this.LoadArchivEintraegeAsync(headers);
        }
    }
}
