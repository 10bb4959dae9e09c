/*
 * Exposes the base settings operations for the signed-in user, taking the login short name and the
 * mandant from IBenutzerContext instead of from parameters. Each wrapper only logs, fills in those
 * values and delegates to the inherited method.
 */
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Model.Values;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services
{
    internal class LiveGrunddatenService : GrunddatenService, Contracts.ILiveGrunddatenService
    {
        /// <summary>
        /// Separate field because the base class keeps its logger private; both receive the same
        /// instance.
        /// </summary>
        private readonly ILogger<LiveGrunddatenService> _logger;
        private readonly IBenutzerContext _benutzerContext;

        public LiveGrunddatenService(
            IAlvedorContext ctx,
            ILogger<LiveGrunddatenService> logger,
            IMapperConfigurationFactory mapperConfigurationFactory,
			IBenutzerContext benutzerContext)
            : base(ctx, logger, mapperConfigurationFactory)
        {
            _logger = logger;
            _benutzerContext = benutzerContext;
        }

        public Task<DtoGrunddaten> LoadBenutzerbezogenAsync(string grdnummer)
        {
            _logger.LogTrace("{Method} ({grdnummer})", "LoadBenutzerbezogenAsync", grdnummer);
            return LoadBenutzerbezogenAsync(grdnummer, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);
        }

        /// <summary>
        /// Returns Id 0 and a new T when the current user has no row, as in the base method.
        /// </summary>
        public Task<DtoGrunddatenTransfer<T>> LoadBenutzerbezogenAsync<T>(string grdnummer)
            where T : class, new()
        {
            _logger.LogTrace("{Method}<{T}> ({grdnummer})", "LoadBenutzerbezogenAsync", typeof(T), grdnummer);
            return LoadBenutzerbezogenAsync<T>(grdnummer, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);
        }

        /// <summary>
        /// Any user's row for the current mandant qualifies, as long as its Typ is
        /// ModulUebergreifend.
        /// </summary>
        public Task<DtoGrunddaten> LoadMandantenBezogenAsync(string grdnummer)
        {
            _logger.LogTrace("{Method} ({grdnummer})", "LoadMandantenBezogenAsync", grdnummer);
            return LoadMandantenBezogenAsync(grdnummer, _benutzerContext.Mandant);
        }

        public async Task<long> SaveMandantenBezogenAsync(DtoGrunddaten grunddaten)
        {
            _logger.LogTrace("{Method} ({grunddaten})", "SaveMandantenBezogenAsync", grunddaten);
            // Overwrites the mandant and Typ on the caller's object before saving, so the caller
            // sees these values afterwards. Benutzer is kept exactly as passed in.
            grunddaten.Mandant = _benutzerContext.Mandant;
            grunddaten.Typ = GrunddatenTyp.ModulUebergreifend;
			return await SaveAsync(grunddaten);
        }
	}
}
