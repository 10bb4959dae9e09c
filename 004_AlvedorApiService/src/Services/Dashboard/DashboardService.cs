/*
 * Builds a user's dashboard from settings stored as user-related base data under one key.
 * GetSetupAsync and LoadKachelInfoAsync both load those settings first. They then check
 * AktivitaetenDetails and KalenderAnzeige, so data for parts the user has hidden comes back null
 * and is not queried. SaveEinstellungenAsync writes the settings back as JSON under the same key,
 * user and Mandant. Upcoming appointments are projected straight from the database through a
 * mapping configuration created for each call.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Dashboard;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Dashboard.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Services.Dashboard
{
    internal class DashboardService : IDashboardService
    {
        private readonly ILogger<DashboardService> _logger;
        private readonly IBenutzerContext _benutzerContext;
        private readonly IGrunddatenService _grunddatenService;
        private readonly IAlvedorContext _ctx;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        private readonly IAktivitaetenArtService _aktivitaetenArtService;
        private readonly ITerminService _terminService;
        private readonly IAktivitaetenverwaltungService _aktivitaetenverwaltungService;
        /// <summary>
        /// Base-data key used for both loading and saving, together with the login abbreviation and
        /// Mandant. If it changes, settings already saved under the old key are no longer found.
        /// </summary>
        private const string GrdKey = "bnAppDashboard";
        /// <summary>
        /// An id of this value means the caller does not know the stored record's id, so
        /// SaveEinstellungenAsync looks it up before saving.
        /// </summary>
        private const int DefaultGrunddatenId = 0;

        public DashboardService(ILogger<DashboardService> logger, IBenutzerContext benutzerContext, IGrunddatenService grunddatenService, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IAktivitaetenArtService aktivitaetenArtService, ITerminService terminService, IAktivitaetenverwaltungService aktivitaetenverwaltungService)
        {
            _logger = logger;
            _benutzerContext = benutzerContext;
            _grunddatenService = grunddatenService;
            _ctx = ctx;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _aktivitaetenArtService = aktivitaetenArtService;
            _terminService = terminService;
            _aktivitaetenverwaltungService = aktivitaetenverwaltungService;
        }

        /// <summary>
        /// Activity kinds are loaded only when activity details are on. Appointment kinds are null
        /// when KalenderAnzeige is Ohne. For example, with AktivitaetenDetails false and
        /// KalenderAnzeige Klein, AktivitaetArten is null and TerminArten is loaded.
        /// </summary>
        public async Task<DtoDashboardSetup> GetSetupAsync()
        {
            _logger.LogTrace("{Method}()", nameof(GetSetupAsync));

            var einstellungen = await LoadEinstellungenAsync();

            var result = new DtoDashboardSetup
            {
                AktivitaetArten = einstellungen.Grunddaten.AktivitaetenDetails ? await _aktivitaetenArtService.LoadBaseArtenAsync() : null,
                TerminArten = einstellungen.Grunddaten.KalenderAnzeige == Enums.Dashboard.KalenderAnzeige.Ohne ? null : await _terminService.LoadTerminTypAsync(),
                Einstellungen = einstellungen,
                Lookups = new DtoDashboardLookups
                {
                    KalenderAnzeige = GetKalenderAnzeigeLookup().AsSetupLookup()
                }
            };

            return result;
        }

        /// <summary>
        /// Display labels for each KalenderAnzeige value. AsSetupLookup turns them into the lookup
        /// the setup returns to the client.
        /// </summary>
        private IDictionary<Enums.Dashboard.KalenderAnzeige, string> GetKalenderAnzeigeLookup()
        {
            return new Dictionary<Enums.Dashboard.KalenderAnzeige, string>
            {
                {Enums.Dashboard.KalenderAnzeige.Ohne, "Keine Details"},
                {Enums.Dashboard.KalenderAnzeige.Klein, "Kleine Kachel"},
                {Enums.Dashboard.KalenderAnzeige.Gross, "Breite Kachel"},
            };
        }

        private Task<Dto.Allgemein.DtoGrunddatenTransfer<DtoDashboardEinstellung>> LoadEinstellungenAsync()
        {
            _logger.LogTrace("{Method}()", nameof(LoadEinstellungenAsync));

            return _grunddatenService.LoadBenutzerbezogenAsync<DtoDashboardEinstellung>(GrdKey, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);
        }

        /// <summary>
        /// When grunddatenId is 0, the id of the existing record for this key, user and Mandant is
        /// resolved first, so the save targets that record. The id returned by SaveAsync is passed
        /// back to the caller.
        /// </summary>
        public async Task<long> SaveEinstellungenAsync(long grunddatenId, DtoDashboardEinstellung einstellungen)
        {
            _logger.LogTrace("{Method}({grunddatenId}, {einstellungen})", nameof(SaveEinstellungenAsync), grunddatenId, einstellungen);

            if (grunddatenId == DefaultGrunddatenId)
            {
                grunddatenId = await _grunddatenService.LoadIdByGrdSchluesselAsync(GrdKey, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);
            }

            // The settings are stored as JSON in GrdInhalt, so their shape must stay readable as
            // DtoDashboardEinstellung, the type LoadEinstellungenAsync requests.
            var content = JsonConvert.SerializeObject(einstellungen);
            var model = new Dto.Allgemein.DtoGrunddaten
            {
                Id = grunddatenId,
                Benutzer = _benutzerContext.Anmeldekuerzel,
                GrdInhalt = content,
                GrdNummer = GrdKey,
                Mandant = _benutzerContext.Mandant,
                Typ = Model.Values.GrunddatenTyp.Webservice
            };

            grunddatenId = await _grunddatenService.SaveAsync(model);

            return grunddatenId;
        }

        /// <summary>
        /// AnzahlAktivitaeten and Aktivitaeten exclude each other. With details on, only the newest
        /// activities are loaded and the count stays null. With details off, only the count is
        /// loaded. Termine is skipped when KalenderAnzeige is Ohne.
        /// </summary>
        public async Task<DtoKachelInfo> LoadKachelInfoAsync()
        {
            _logger.LogTrace("{Method}()", nameof(LoadKachelInfoAsync));

            var einstellungen = await LoadEinstellungenAsync();

            var result = new DtoKachelInfo
            {
                AnzahlAktivitaeten = einstellungen.Grunddaten.AktivitaetenDetails ? null : await _aktivitaetenverwaltungService.LoadAktuelleAnzahlAsync(),
                Aktivitaeten = einstellungen.Grunddaten.AktivitaetenDetails ? await _aktivitaetenverwaltungService.LoadNeuesteAktivitaetenAsync() : null,
                Termine = einstellungen.Grunddaten.KalenderAnzeige == Enums.Dashboard.KalenderAnzeige.Ohne ? null : await LoadNaechsteTermineAsync()
            };

            return result;
        }

        private async Task<IEnumerable<DtoDashboardKachelKalender>> LoadNaechsteTermineAsync()
        {
            _logger.LogTrace("{Method}()", nameof(LoadNaechsteTermineAsync));

            // Flattens the address fields from Adresse and Adresse.Ort onto the tile DTO.
            // ProjectTo uses this configuration to build the query's select, so only the mapped
            // columns are read.
            var cfg = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<Model.Entities.Termindaten.MontStrgTermine, DtoDashboardKachelKalender>()
                   .ForMember(d => d.TerminArtId, opt => opt.MapFrom(t => t.TypId))
                   .ForMember(d => d.Von, opt => opt.MapFrom(t => t.TerminVon))
                   .ForMember(d => d.Bis, opt => opt.MapFrom(t => t.TerminBis))
                   .ForMember(d => d.Betreff, opt => opt.MapFrom(t => t.Kurzbezeichnung))
                   .ForMember(d => d.VorgangNr, opt => opt.MapFrom(t => t.TypNr))
                   .ForMember(d => d.AdrNrGes, opt => opt.MapFrom(t => t.AdresseKuerzel))
                   .ForMember(d => d.Vorname, opt => opt.MapFrom(t => t.Adresse.Vorname))
                   .ForMember(d => d.Name, opt => opt.MapFrom(t => t.Adresse.Name))
                   .ForMember(d => d.Strasse, opt => opt.MapFrom(t => t.Adresse.Strasse))
                   .ForMember(d => d.Plz, opt => opt.MapFrom(t => t.Adresse.Ort.PLZ))
                   .ForMember(d => d.Ort, opt => opt.MapFrom(t => t.Adresse.Ort.Ort));
            });

            // The window runs from the current moment to midnight at the start of tomorrow, which
            // is the rest of today. For example, at 14:30 it spans 14:30 to 00:00 of the next day.
            var from = DateTime.Now;
            var to = DateTime.Today.AddDays(1);
            // Because && binds tighter than ||, an appointment matches if any of its person
            // entries is either the login abbreviation with PersArt Aktuell, or the user's
            // Personalnummer as text with PersArt Extern. Ordering happens before the projection
            // runs.
            var result = await _ctx.MontStrgTermine.WhereIstTerminVonBisInnerhalb(from, to).Where(p => p.MontStrgPers.Any(a => a.PersNr == _benutzerContext.Anmeldekuerzel && a.PersArt == Model.Entities.Termindaten.Persart.Aktuell || a.PersNr == _benutzerContext.Personalnummer.ToString() && a.PersArt == Model.Entities.Termindaten.Persart.Extern)).OrderByTermine().ProjectTo<DtoDashboardKachelKalender>(cfg).ToListAsync();

            return result;
        }
    }
}
