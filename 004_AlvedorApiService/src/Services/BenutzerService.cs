/*
 * Reads users and user groups from the database context and shapes them into DTOs for option
 * lists, lookups and avatar images. The group list, the active users with their group access and
 * the group member lists go through the memory cache's auto-refresh helper with a 30-minute
 * interval. Their loaders open their own scoped context from the service-provider factory instead
 * of the injected one and dispose it when the loader returns. The other queries use the injected
 * context directly and build AutoMapper configurations on each call. Avatars come back as stored
 * bitmap bytes, as base64 data URIs, or as a placeholder image when no picture exists.
 */
using System.Drawing.Imaging;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Benutzer;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Contracts;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Nito.AsyncEx;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services
{
    /// <summary>
    /// Alvedor.Api.Service
    /// </summary>
    internal class BenutzerService : IBenutzerService
    {
        private readonly ILogger<BenutzerService> _logger;
        /// <summary>
        /// Serves the uncached queries only; the cached loaders never touch it and take a context
        /// from their own scope instead.
        /// </summary>
        private readonly IAlvedorContext _ctx;
        private readonly IBenutzerContext _benutzerContext;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        /// <summary>
        /// Holds the auto-refreshed lists, each under a key made of the class name followed by the
        /// loading method's name.
        /// </summary>
        private readonly IMemoryCache _memoryCache;
        private readonly IAlvedorServiceProviderFactory _serviceProviderFactory;
        private readonly IMissingImageService _missingImageService;

        /// <summary>
        /// Interval passed to each of the three CreateAutoRefreshAsync calls in this class.
        /// </summary>
        private static readonly TimeSpan MemoryCacheRefresh = TimeSpan.FromMinutes(30);

        private const string MemoryCacheKey = nameof(BenutzerService);

        /// <summary>
        /// File name, format and content type of the placeholder avatar; the content type matches
        /// the PNG format handed to the missing-image service.
        /// </summary>
        private const string MissingAvatarFilename = "missingAvatar.png";
        private readonly static ImageFormat MissingAvatarImageFormat = ImageFormat.Png;
        private const string MissingAvatarContentType = "image/png";

        /// <summary>
        /// Put in front of the base64 text in LoadAvatareAsync so each value is a full data URI,
        /// e.g. bytes {1,2,3} become "data:image/bmp;base64,AQID".
        /// </summary>
        private const string MimeTypeExtension = "data:image/bmp;base64,";

        /// <summary>
        /// Initializes a new instance of the <see cref="BenutzerService"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="ctx">The CTX.</param>
        public BenutzerService(
            ILogger<BenutzerService> logger,
            IAlvedorContext ctx,
            IBenutzerContext benutzerContext,
            IMapperConfigurationFactory mapperConfigurationFactory,
            IMemoryCache memoryCache,
            IAlvedorServiceProviderFactory serviceProviderFactory,
            IMissingImageService missingImageService
            )
        {
            _logger = logger;
            _ctx = ctx;
            _benutzerContext = benutzerContext;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _memoryCache = memoryCache;
            _serviceProviderFactory = serviceProviderFactory;
            _missingImageService = missingImageService;
        }

        /// <summary>
        /// Loads the benutzergruppen.
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<IOptionItem<int>>> LoadBenutzergruppenAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadBenutzergruppenAsync));

            // The lambda is handed to the cache helper as the loader for this key, and the method
            // returns whatever the helper yields for it.
            return await _memoryCache.CreateAutoRefreshAsync(
            _logger,
                nameof(BenutzerService) + nameof(LoadBenutzergruppenAsync),
                async () =>
                {
                    // The using declaration disposes the scope, and ctx with it, when the lambda
                    // ends, which is after ToListAsync has materialized the rows.
                    using var scope = _serviceProviderFactory.ServiceProvider.CreateScopedAlvedorContext(out IAlvedorContext ctx);

                    return await ctx.LogGruppen.OrderBy(p => p.Gruppenname)
                        .Select(d => new DtoOptionItem<int>(d.Id, d.Gruppenname)).ToListAsync();
                }
            , MemoryCacheRefresh);
        }

        /// <summary>
        /// Loads the benutzergruppe asynchronous.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public Task<DtoBenutzergruppe?> LoadBenutzergruppeAsync(int id)
        {
            _logger.LogTrace("{Method} ({id})", nameof(LoadBenutzergruppeAsync), id);

            // A fresh configuration is built per call with maps for groups, group access entries
            // and users, which ProjectTo uses to translate the query.
            var config = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<LogGruppen, DtoBenutzergruppe>();
                cfg.CreateMap<LogGruppenZugang, DtoGruppenZugang>();
                cfg.CreateMap<LogBenutzer, DtoBenutzer>();
            });

            // Returns the task without awaiting it; the result is null when no group has this id.
            return _ctx.LogGruppen.Where(g => g.Id == id).ProjectTo<DtoBenutzergruppe>(config).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Loads the active benutzer asynchronous.
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<IOptionItem<string>>> LoadAktiveBenutzerAsync()
        {
            _logger.LogTrace("{Method} ({mandant})", nameof(LoadAktiveBenutzerAsync), _benutzerContext.Mandant);

            // An empty Mandant switches the tenant filter off; otherwise a user qualifies only
            // through a company access whose FirmenKuerzel equals Mandant. Inactive users and
            // users with a null or empty login code are left out, and Distinct turns repeated
            // login codes into one option.
            return await _ctx.LogBenutzer.Where(p => false == string.IsNullOrEmpty(p.Anmeldekuerzel)
                    && p.Aktiv == true
                    && (_benutzerContext.Mandant == String.Empty || p.FirmenZugaenge.Any(z => z.Firma.FirmenKuerzel == _benutzerContext.Mandant)))
                .OrderBy(b => b.Anmeldekuerzel)
                .Select(p => new DtoOptionItem<string>(p.Anmeldekuerzel, p.Anmeldekuerzel)).Distinct().ToListAsync();

        }

        /// <summary>
        /// Gets the benutzer asynchronous.
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<DtoBenutzer>> LoadBenutzerAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadBenutzerAsync));

            // Single-map configuration, since DtoBenutzer is projected straight from LogBenutzer.
            var config = _mapperConfigurationFactory.CreateMap<LogBenutzer, DtoBenutzer>();

            // Only rows with a login code are returned, active or not, and the codes keep their
            // stored casing.
            return await _ctx.LogBenutzer.Where(p => false == string.IsNullOrEmpty(p.Anmeldekuerzel)).Distinct()
                .OrderBy(p => p.Anmeldekuerzel)
                .ProjectTo<DtoBenutzer>(config).ToListAsync();
        }

        /// <summary>
        /// Gets all active Benutzers with corresponding Gruppenzugänge asynchronous.
        /// </summary>
        /// <returns>Only active Benutzer (LogBenutzer.Aktiv == true)</returns>
        public async Task<IEnumerable<DtoBenutzerMitGruppenZugaenge>> LoadAllAktiveBenutzerAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadAllAktiveBenutzerAsync));

            return await _memoryCache.CreateAutoRefreshAsync(
            _logger,
                nameof(BenutzerService) + nameof(LoadAllAktiveBenutzerAsync),
                async () =>
                {
                    // Same scoped-context rule as the group loader: ctx lives only until this
                    // lambda returns.
                    using var scope = _serviceProviderFactory.ServiceProvider.CreateScopedAlvedorContext(out IAlvedorContext ctx);

                    // The configuration factory is resolved from the new scope rather than taken
                    // from the injected field, so the cached loader depends only on that scope.
                    var config = scope.ServiceProvider.GetRequiredService<IMapperConfigurationFactory>().Create(cfg =>
                    {
                        // Login codes are upper-cased in this projection only, e.g. "abc" becomes
                        // "ABC"; the other methods return them as stored.
                        cfg.CreateMap<LogBenutzer, DtoBenutzerMitGruppenZugaenge>()
                            .ForMember(d => d.Anmeldekuerzel, opt => opt.MapFrom(b => b.Anmeldekuerzel.ToUpper()));
                        cfg.CreateMap<LogGruppenZugang, DtoGruppenZugang>();
                        cfg.CreateMap<LogBenutzer, DtoBenutzer>();
                        cfg.CreateMap<LogGruppen, DtoBenutzergruppe>();
                    });

                    // Aktiv is the only filter here, so unlike LoadAktiveBenutzerAsync users with
                    // an empty login code and users of any tenant are included.
                    return await ctx.LogBenutzer
                    .Where(p => p.Aktiv == true)
                    .OrderBy(b => b.Anmeldekuerzel)
                    .ProjectTo<DtoBenutzerMitGruppenZugaenge>(config).ToListAsync();
                },
                MemoryCacheRefresh);
        }

        /// <summary>
        /// Loads the benutzergruppen mit kuerzel asynchronous.
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<DtoMitarbeiterGruppe<string>>> LoadBenutzergruppenMitKuerzelAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadBenutzergruppenMitKuerzelAsync));

            return await _memoryCache.CreateAutoRefreshAsync(
            _logger,
                nameof(BenutzerService) + nameof(LoadBenutzergruppenMitKuerzelAsync),
                async () =>
                {
                    using var scope = _serviceProviderFactory.ServiceProvider.CreateScopedAlvedorContext(out IAlvedorContext ctx);

                    // Teilnehmer holds one login code for each access entry of the group, taken
                    // through the entry's user.
                    return await ctx.LogGruppen.OrderBy(p => p.Gruppenname)
                        .Select(d => new DtoMitarbeiterGruppe<string>
                        {
                            Id = d.Id,
                            Bezeichnung = d.Gruppenname,
                            Teilnehmer = d.GruppenZugaenge.Select(g => g.Benutzer.Anmeldekuerzel)
                        }).ToListAsync();
                }
            , MemoryCacheRefresh);
        }

        /// <summary>
        /// Loads the avatar asynchronous.
        /// </summary>
        /// <param name="kuerzel">The kuerzel.</param>
        /// <returns></returns>
        public async Task<DtoImage> LoadAvatarAsync(string kuerzel)
        {
            _logger.LogTrace("{Method}({kuerzel})", nameof(LoadAvatarAsync), kuerzel);

            // A null or empty code returns the placeholder without querying the database.
            if (String.IsNullOrEmpty(kuerzel))
            {
                return LoadMissingAvatarImage();
            }

            // Reads only the Bild column of the first user with this code; an unknown code yields
            // null.
            var privatbild = await _ctx.LogBenutzer
                .Where(b => b.Anmeldekuerzel == kuerzel)
                .Select(b => b.Bild)
                .FirstOrDefaultAsync();

            // An unknown user, a user without a picture and a zero-length byte array all get the
            // placeholder.
            if (privatbild is null || privatbild.Length == 0)
            {
                return LoadMissingAvatarImage();
            }

            // The stream wraps the stored bytes and is labelled as BMP; BrokenDummyImage is not
            // set on this path.
            return new DtoImage()
            {
                Bild = new MemoryStream(privatbild),
                ContentType = "image/bmp",
            };
        }

        /// <summary>
        /// Maps each requested code that matches a user to a data URI; codes with no user are
        /// absent and users without a picture map to an empty string. For kuerzels {"a","b"} where
        /// only "a" exists with bytes, the result has one entry. Two users with the same code make
        /// ToDictionaryAsync throw on the duplicate key.
        /// </summary>
        public async Task<IDictionary<string, string>> LoadAvatareAsync(string[] kuerzels)
        {
            _logger.LogTrace("{Method}({kuerzels})", nameof(LoadAvatareAsync), kuerzels);

            // Only the code and picture columns are read; the key and value selectors, including
            // the base64 conversion, run on each row once it has been fetched.
            return await _ctx.LogBenutzer
                .Where(b => kuerzels.Contains(b.Anmeldekuerzel))
                .Select(b => new { b.Anmeldekuerzel, b.Bild })
                .ToDictionaryAsync(
                    b => b.Anmeldekuerzel,
                    b => (b.Bild is null || b.Bild.Length == 0) 
                            ? String.Empty 
                            : $"{MimeTypeExtension}{Convert.ToBase64String(b.Bild)}"
                );
        }

        /// <summary>
        /// Gets the avatar for missing users.
        /// </summary>
        /// <returns></returns>
        private DtoImage LoadMissingAvatarImage()
        {
            _logger.LogTrace("{Method}()", nameof(LoadMissingAvatarImage));

            // The placeholder is fetched from the missing-image service as PNG and marked with
            // BrokenDummyImage set to true, which the stored-picture path leaves unset.
            return new DtoImage()
            {
                Bild = _missingImageService.GetMemoryStreamBrokenImage(MissingAvatarFilename, MissingAvatarImageFormat),
                ContentType = MissingAvatarContentType,
                BrokenDummyImage = true
            };
        }
    }
}
