/*
 * Builds a catalog's article directory tree and turns directory entries into article keys.
 * LoadVerzeichnisInternalAsync runs a recursive SQL query for the structure rows, maps them to
 * DTOs and keeps only the roots. It then loads the detail rows for every fetched directory id in
 * one query and lets PatchArtikeldetails attach them down the tree. The article-loading methods
 * take one such directory DTO and collect keys from its details: single entries build the key
 * directly, range entries query a per-catalog article context. The collected keys go to
 * IArtikelServiceHelper, which loads articles or valid keys.
 */
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Model.Entities.Artikelverzeichnis;
using Alvedor.Api.Model.Values.Artikel;
using Alvedor.Api.Service.AutoMapper;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Models.Artikel;

namespace Alvedor.Api.Service.Services.Artikel
{
    internal class ArtikelVerzeichnisService : IArtikelVerzeichnisService
    {
        private readonly ILogger<ArtikelVerzeichnisService> _logger;
        /// <summary>
        /// Default context, used by the LoadVerzeichnisAsync overload that takes no context.
        /// </summary>
        private readonly IAlvedorContext _ctx;
        private readonly IDbConnectionStringHelper _dbConnectionStringHelper;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        /// <summary>
        /// Returns a disposable scope together with an article context chosen by shortened catalog
        /// name; the context is only used while that scope is alive.
        /// </summary>
        private readonly IArtikelDbContextFactory _artikelDbContextFactory;
        private readonly IArtikelServiceHelper _artikelServiceHelper;
        /// <summary>
        /// Prefix that marks Leistungsblock entries; such entries are excluded in the detail query
        /// and again when single entries are turned into keys.
        /// </summary>
        private const string Leistungsblockmerker = "LB|";

        public ArtikelVerzeichnisService(ILogger<ArtikelVerzeichnisService> logger, IAlvedorContext ctx, IDbConnectionStringHelper dbConnectionStringHelper, IMapperConfigurationFactory mapperConfigurationFactory, IArtikelDbContextFactory artikelDbContextFactory, IArtikelServiceHelper artikelServiceHelper)
        {
            _logger = logger;
            _ctx = ctx;
            _dbConnectionStringHelper = dbConnectionStringHelper;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _artikelDbContextFactory = artikelDbContextFactory;
            _artikelServiceHelper = artikelServiceHelper;
        }

        /// <summary>
        /// Lets the caller supply its own context instead of the injected one.
        /// </summary>
        public async Task<IEnumerable<DtoArtikelVerzeichnis>> LoadVerzeichnisAsync(string katalogkuerzel, IAlvedorContext ctx)
        {
            return await LoadVerzeichnisInternalAsync(katalogkuerzel, ctx);
        }

        public async Task<IEnumerable<DtoArtikelVerzeichnis>> LoadVerzeichnisAsync(string katalogkuerzel)
        {
            return await LoadVerzeichnisInternalAsync(katalogkuerzel, _ctx);
        }

        private async Task<IEnumerable<DtoArtikelVerzeichnis>> LoadVerzeichnisInternalAsync(string katalogkuerzel, IAlvedorContext ctx)
        {
            // Logs under the public method name, so trace output does not show the internal
            // method.
            _logger.LogTrace("{Method} ({katalogkuerzel},{ctx})", nameof(LoadVerzeichnisAsync), katalogkuerzel, ctx);

            // The same configuration drives both the in-memory Map and ProjectTo below, so the
            // renamed members (IdVz to Id, VerzeichnisId to FkIdVz, BezugsKatalog to Bezugkatalog)
            // are also translated into the detail SQL.
            var mapper = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<ArtVerzeichnisStruktur, DtoArtikelVerzeichnis>()
                    .ForMember(a => a.Id, opt => opt.MapFrom(a => a.IdVz));

                cfg.CreateMap<ArtVerzeichnisDetails, DtoArtikelVerzeichnisDetails>()
                    .ForMember(a => a.FkIdVz, opt => opt.MapFrom(a => a.VerzeichnisId))
                    .ForMember(a => a.Bezugkatalog, opt => opt.MapFrom(a => a.BezugsKatalog));
            });

            var gueltigeVerzeichnisse = GetVerknuepfungenSqlQuery();

            // A null catalog is sent as an empty string so the parameter always carries a value.
            var artVerzStruktur = await ctx.ArtVerzeichnisStruktur
                .FromSqlRaw(gueltigeVerzeichnisse, new SqlParameter("@katalog", katalogkuerzel ?? string.Empty))
                .ToListAsync();

            var artVerzs = mapper.CreateMapper().Map<List<DtoArtikelVerzeichnis>>(artVerzStruktur);
            // Ids are taken before filtering to roots, so details for nested directories are
            // loaded in the same query as those of the roots.
            var artikelVerzeichnisse = artVerzs.Select(a => a.Id).ToList().Distinct();
            // Only root directories are returned; nested ones are reached through Children when
            // details are attached.
            artVerzs = artVerzs.Where(a => a.ParentId == 0).ToList();
            // VerzeichnisId is nullable and read with .Value inside the filter.
            var verzeichnisDetailsZuVerzeichnissen = await ctx.ArtVerzeichnisDetails
                .Where(d => artikelVerzeichnisse.Contains(d.VerzeichnisId.Value))
                .Where(d => !d.Bezugsnummer.StartsWith(Leistungsblockmerker))
                .ProjectTo<DtoArtikelVerzeichnisDetails>(mapper)
                .ToListAsync();

            PatchArtikeldetails(artVerzs, verzeichnisDetailsZuVerzeichnissen, katalogkuerzel);

            return artVerzs;
        }

        public async Task<IEnumerable<DtoArtikel>> LoadArtikelInVerzeichnisAsync(DtoArtikelVerzeichnis verzeichnis)
        {
            _logger.LogTrace("{Method} ({verzeichnis})", nameof(LoadArtikelInVerzeichnisAsync), verzeichnis);
            var schluessel = await GetSchluesselInVerzeichnisAsync(verzeichnis);
            return await _artikelServiceHelper.LoadArtikelbySchluesselAsync(schluessel.ToList());
        }

        public async Task<IEnumerable<string>> LoadArtikelSchluesselInVerzeichnisAsync(DtoArtikelVerzeichnis verzeichnis, string katalog, int take)
        {
            _logger.LogTrace("{Method} ({verzeichnis}, {katalog}, {take})", nameof(LoadArtikelSchluesselInVerzeichnisAsync), verzeichnis, katalog, take);
            var schluessel = await GetSchluesselInVerzeichnisAsync(verzeichnis);
            return await _artikelServiceHelper.LoadGueltigeArtikelSchluesselBySchluesselAsync(schluessel.ToList(), katalog, take);
        }

        /// <summary>
        /// Single entries are collected separately and appended after all range results, so range
        /// articles come first in the returned key order.
        /// </summary>
        private async Task<IEnumerable<string>> GetSchluesselInVerzeichnisAsync(DtoArtikelVerzeichnis verzeichnis)
        {
            _logger.LogTrace("{Method} ({verzeichnis})", nameof(GetSchluesselInVerzeichnisAsync), verzeichnis);
            // einzelne Artikel muessen ungeachtet der Version ausgeliert werden.
            var artikelEinzeln = new List<DtoArtikel>();
            IEnumerable<DtoArtikel> gueltigeArtikelInVerzeichnis = new List<DtoArtikel>();

            foreach (var verzeichnisVerzeichnisDetail in verzeichnis.VerzeichnisDetails)
            {
                // Entries with an empty Bezugsnummer or just the separator "|" contribute no keys.
                if (!string.IsNullOrEmpty(verzeichnisVerzeichnisDetail.Bezugsnummer) && verzeichnisVerzeichnisDetail.Bezugsnummer != "|")
                {
                    if (verzeichnisVerzeichnisDetail.Bezugsart == Bezugart.Einzeln)
                    {
                        if (verzeichnisVerzeichnisDetail.Bezugsnummer != null && !verzeichnisVerzeichnisDetail.Bezugsnummer.StartsWith(Leistungsblockmerker))
                        {
                            // The key is the shortened catalog followed by the article number, for
                            // example a shortened catalog "XY" with number "123" gives Schluessel
                            // "XY123".
                            var dtoArtikel = new DtoArtikel
                            {
                                Artikelnummer = verzeichnisVerzeichnisDetail.Bezugsnummer,
                                Bereich = verzeichnisVerzeichnisDetail.Bezugkatalog.ShortenString(4),
                                Schluessel = verzeichnisVerzeichnisDetail.Bezugkatalog.ShortenString(4) + verzeichnisVerzeichnisDetail.Bezugsnummer
                            };
                            artikelEinzeln.Add(dtoArtikel);
                        }
                    }
                    else
                    {
                        // Each range entry runs its own awaited query, one after the other. A
                        // non-Einzeln entry must have Bezugsart set, because .Value is read here.
                        gueltigeArtikelInVerzeichnis = gueltigeArtikelInVerzeichnis.Concat(await GetVonBisAsync(verzeichnisVerzeichnisDetail, verzeichnisVerzeichnisDetail.Bezugsart!.Value));
                    }
                }
            }

            gueltigeArtikelInVerzeichnis = gueltigeArtikelInVerzeichnis.Concat(artikelEinzeln);

            return gueltigeArtikelInVerzeichnis.Select(a => a.Schluessel);
        }

        /// <summary>
        /// Bezugsnummer holds "von|bis", for example "100|199" splits into von "100" and bis "199";
        /// a value without "|" has no second part and indexing x[1] throws. ToListAsync runs the
        /// query before the using scope disposes the article context.
        /// </summary>
        private async Task<IEnumerable<DtoArtikel>> GetVonBisAsync(DtoArtikelVerzeichnisDetails verzeichnisVerzeichnisDetail, Bezugart bezugart)
        {
            _logger.LogTrace("{Method} ({verzeichnisVerzeichnisDetail}, {bezugart})", nameof(GetVonBisAsync), verzeichnisVerzeichnisDetail, bezugart);
            var mapper = _mapperConfigurationFactory.Create(cfg => { cfg.CreateMap<Models.Artikel.Entities.ArtSatzA, DtoArtikel>(); });
            var x = verzeichnisVerzeichnisDetail.Bezugsnummer.Split("|");
            using var scope = _artikelDbContextFactory.GetDbContext(verzeichnisVerzeichnisDetail.Bezugkatalog.ShortenString(4), out var artikelDbContext);
            return await artikelDbContext.ArtSatzA.Where(a => a.Bereich == verzeichnisVerzeichnisDetail.Bezugkatalog.ShortenString(4)).WhereVezeichnisVonBis(x[0], x[1], bezugart)
                .OrderBy(a => a.Schluessel)
                .ProjectTo<DtoArtikel>(mapper)
                .ToListAsync();
        }

        /// <summary>
        /// Builds the same Bereich and range filter as GetVonBisAsync but returns it without
        /// executing it.
        /// </summary>
        private IQueryable<Models.Artikel.Entities.ArtSatzA> GetVonBisQuery(DtoArtikelVerzeichnisDetails verzeichnisVerzeichnisDetail, Bezugart bezugart)
        {
            var x = verzeichnisVerzeichnisDetail.Bezugsnummer.Split("|");
            var von = x[0];
            var bis = x[1];
            using var scope = _artikelDbContextFactory.GetDbContext(verzeichnisVerzeichnisDetail.Bezugkatalog.ShortenString(4), out var artikelDbContext);
            return artikelDbContext.ArtSatzA.Where(a => a.Bereich == verzeichnisVerzeichnisDetail.Bezugkatalog.ShortenString(4)).WhereVezeichnisVonBis(von, bis, bezugart);
        }

        /// <summary>
        /// Walks the tree depth first and replaces each directory's details with the matching
        /// subset of the preloaded list, so no further database calls happen here.
        /// </summary>
        private void PatchArtikeldetails(List<DtoArtikelVerzeichnis> artikelVerzeichnisse, List<DtoArtikelVerzeichnisDetails> verzeichnisDetailsZuVerzeichnissen, string katalogkuerzel)
        {
            foreach (var verzeichnis in artikelVerzeichnisse)
            {
                // Standardvz. sind zu den Katalogen verknuepft
                if (verzeichnis.Id == 1 || verzeichnis.Id == 2)
                {
                        // For directories 1 and 2 only details whose Bezugkatalog starts with the
                        // requested catalog are kept; other directories take all details that
                        // point to them.
                        verzeichnis.VerzeichnisDetails = verzeichnisDetailsZuVerzeichnissen
                            .Where(d => d.FkIdVz == verzeichnis.Id && (d.Bezugkatalog).StartsWith(katalogkuerzel)).ToList();
                }
                else
                {
                    verzeichnis.VerzeichnisDetails = verzeichnisDetailsZuVerzeichnissen.Where(d => d.FkIdVz == verzeichnis.Id).ToList();
                }

                if (verzeichnis.Children != null)
                {
                    // ToList copies the list but not the directory objects, so setting details on
                    // the copied entries changes the children in the tree.
                    PatchArtikeldetails(verzeichnis.Children.ToList(), verzeichnisDetailsZuVerzeichnissen, katalogkuerzel);
                }
            }
        }
        
        private string GetVerknuepfungenSqlQuery()
        {
            var dbName = _dbConnectionStringHelper.GetDbNameMitStandardSchema(nameof(ArtVerzeichnisStruktur));

            var sqlQuery =

                $@"          WITH struktur as
                               (
                                 SELECT P.IDVz, P.ParentID,KatalogBezug,Bezeichnung
                                 FROM {dbName}ArtVerzeichnisStruktur P
                                 WHERE (P.ParentID = 0 and Bezeichnung in ('global'))
                                 or (P.ParentID = 0 and Bezeichnung in ('favoriten'))
                                 or KatalogBezug=@katalog

                                 UNION ALL

                                 SELECT P1.idvz, P1.ParentID,p1.KatalogBezug,p1.Bezeichnung 
                                 FROM {dbName}ArtVerzeichnisStruktur P1  
                                 INNER JOIN struktur M
                                 ON M.IDVz = P1.ParentID
                               )
                             SELECT distinct * From struktur
                             where KatalogBezug is null or KatalogBezug=@katalog
                             order by idvz;";
            return sqlQuery;
        }
    }
}
