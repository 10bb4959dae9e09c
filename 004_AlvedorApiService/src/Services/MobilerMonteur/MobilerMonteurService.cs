using AutoMapper;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Artikel;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Model.Values.Zeiterfassung;
using Alvedor.Api.Service.AutoMapper;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Dto.Mobilermonteur;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Enums.MobilerMonteur;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.GeoLocation.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Service.Services.Mobilermonteur.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using LinqKit;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MmStatus = Alvedor.Api.Model.Values.Montageauftrag.Status;
using StatusMobMonteur = Alvedor.Api.Model.Values.Montageauftrag.MobStatus;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal partial class MobilerMonteurService : IMobilerMonteurService
    {
        private readonly ILogger<MobilerMonteurService> _logger;
        private readonly IPersonalService _personalService;
        private readonly IAlvedorContext _ctx;
        private readonly IBenutzerContext _benutzerContext;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        private readonly IPersonalHelper _personalHelper;
        private readonly IGeoCodingService _geoCodingService;
        private readonly IContentTypeProvider _contentTypeProvider;
        private readonly ILohnartService _lohnartService;
        private readonly IZeiterfassungHelperService _zeiterfassungHelperService;
        private readonly IMobilerMonteurLogbuchService _mobilerMonteurLogbuchService;
        private readonly ILicenseService _licenseService;
        private readonly IRechtService _rechtService;
        private readonly ITerminService _terminService;
        private readonly IMobilerMonteurDruckEinstellungService _mobilerMonteurDruckEinstellungService;
        private readonly IArtikelService _artikelService;
        private readonly IZeiterfassungValidationService _zeiterfassungValidationService;
        private readonly IMontageAuftragHelperService _montageAuftragHelperService;
        private readonly IMobilerMonteurEinstellungService _mobilerMonteurEinstellungService;
        private readonly IMontageauftragPositionService _montageauftragPositionService;
        private readonly IZeiterfassungService _zeiterfassungService;
        private readonly IMobilerMonteurAnhangService _mobilerMonteurAnhangService;
        private readonly IWartungEinstellungService _wartungEinstellungService;
        private readonly IKatalogService _katalogService;
        private readonly IMobilerMonteuerArtikelSyncSettingService _artikelSyncSettingService;
        private readonly IMobilerMonteurArtikelService _mobilerMonteurArtikelService;
        private const int DefaultMontJournPosLagerBuchungId = -1;
        private const int DefaultMontJournPosLagerBuchungUebertragen = 0;


        public MobilerMonteurService(
            ILogger<MobilerMonteurService> logger,
            IPersonalService personalService,
            IAlvedorContext ctx,
            IBenutzerContext benutzerContext,
            IMapperConfigurationFactory mapperConfigurationFactory,
            IPersonalHelper personalHelper,
            IGeoCodingService geoCodingService,
            IContentTypeProvider contentTypeProvider,
            ITerminService terminService,
            ILohnartService lohnartService,
            IZeiterfassungHelperService zeiterfassungHelperService,
            IMobilerMonteurLogbuchService mobilerMonteurLogbuchService,
            ILicenseService licenseService,
            IRechtService rechtService,
            IMobilerMonteurDruckEinstellungService mobilerMonteurDruckDruckEinstellungService,
            IArtikelService artikelService,
            IZeiterfassungValidationService zeiterfassungValidationService,
            IMontageAuftragHelperService montageAuftragHelperService,
            IMobilerMonteurEinstellungService mobilerMonteurEinstellungService,
            IMontageauftragPositionService montageauftragPositionService,
            IZeiterfassungService zeiterfassungService,
            IMobilerMonteurAnhangService mobilerMonteurAnhangService,
            IWartungEinstellungService wartungEinstellungService,
            IKatalogService katalogService,
            IMobilerMonteurArtikelService mobilerMonteurArtikelService,
            IMobilerMonteuerArtikelSyncSettingService artikelSyncSettingService)
        {
            _logger = logger;
            _personalService = personalService;
            _ctx = ctx;
            _benutzerContext = benutzerContext;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _personalHelper = personalHelper;
            _geoCodingService = geoCodingService;
            _contentTypeProvider = contentTypeProvider;
            _lohnartService = lohnartService;
            _zeiterfassungHelperService = zeiterfassungHelperService;
            _mobilerMonteurLogbuchService = mobilerMonteurLogbuchService;
            _licenseService = licenseService;
            _rechtService = rechtService;
            _terminService = terminService;
            _mobilerMonteurDruckEinstellungService = mobilerMonteurDruckDruckEinstellungService;
            _artikelService = artikelService;
            _zeiterfassungValidationService = zeiterfassungValidationService;
            _montageAuftragHelperService = montageAuftragHelperService;
            _mobilerMonteurEinstellungService = mobilerMonteurEinstellungService;
            _montageauftragPositionService = montageauftragPositionService;
            _zeiterfassungService = zeiterfassungService;
            _mobilerMonteurAnhangService = mobilerMonteurAnhangService;
            _wartungEinstellungService = wartungEinstellungService;
            _katalogService = katalogService;
            _mobilerMonteurArtikelService = mobilerMonteurArtikelService;
            _artikelSyncSettingService = artikelSyncSettingService;
        }


        //GET
        public async Task<DtoMobilerMonteurSetup> GetSetupAsync()
        {
            _logger.LogTrace("{Method})", nameof(GetSetupAsync));

            var aktivesPersonal = (await _personalService.LoadAktivesPersonalAsync()).ToList();
            var allgemeineEinstellungen = await _mobilerMonteurEinstellungService.LoadEinstellungenAllgemeinAsync();
            var wartungEinstellungen = await _wartungEinstellungService.LoadEinstellungenAsync();


            var dtoSetup = new DtoMobilerMonteurSetup
            {
                Monteurgruppen = await _personalService.LoadMonteurgruppenMitPersonalNrAsync(),
                AktivesPersonal = aktivesPersonal,
                MobileMonteure = await LoadMobileMonteureAsync(aktivesPersonal),
                FormulareMontagebericht = await _mobilerMonteurDruckEinstellungService.LoadMontageberichtDruckformulareAsync(),
                MengenEinheiten = await _artikelService.LoadMengenEinheitenAsync(),
                AllgemeineEinstellungen = allgemeineEinstellungen,
                Lookups =
                {
                    StatusBezeichnungen = GetStatusBezeichnungLookup().AsSetupLookup(),
                    AnhangArten = GetAnhangArtLookup().AsSetupLookup(),                    
                },
                ZugewieseArtikelnummern = await _personalService.LoadZugewieseneArtikelNummernAsync(),
                MessdatenArten = await _wartungEinstellungService.LoadMessdatenArtenAsync(),
                BenutzerfeldEinstellungenGeraete = wartungEinstellungen.Grunddaten.BenutzerfeldEinstellungenGeraete,
                KatalogSyncEinstellungen = await _artikelSyncSettingService.LoadKatalogSyncEinstellungenAsync()
            };

            var nettoPreiseRechtAnzeigen = await _rechtService.LoadRechtByIdAsync(Recht.NettopreiseAnzeigenMobileMonteure);
            dtoSetup.NettoPreiseAnzeigen = (int)nettoPreiseRechtAnzeigen.Level >= (int)RechtLevel.Lesen;

            var auftragsAenderungAblehnenRecht = await _rechtService.LoadRechtByIdAsync(Recht.RueckmeldungVonAuftragsAenderungenMobMont);
            dtoSetup.AuftragsAenderungAblehnen = (int)auftragsAenderungAblehnenRecht.Level >= (int)RechtLevel.SchreibenFertigmeldung;
			return dtoSetup;
        }

        #region Auftragsdetails
        public async Task<IEnumerable<DtoMobilerMonteurAuftragInfo>> LoadAuftragInfosAsync(int? montJournId = null)
        {
            _logger.LogTrace("{Method} ({montJournId})", nameof(LoadAuftragInfosAsync), montJournId);

            var dtoMobilerMonteurAuftragInfos = await LoadAuftragInfosOhneEinsaetzeAsync(montJournId);
            if (montJournId != null && !dtoMobilerMonteurAuftragInfos.Any())
            {
                throw new AlvedorDataException($"Es wurde keine Auftraginfo für {montJournId} gefunden.");
            }

            await PatchLetzterEinsatzAsync(dtoMobilerMonteurAuftragInfos);
            await PatchGeolocationAsync(dtoMobilerMonteurAuftragInfos);
            return dtoMobilerMonteurAuftragInfos;
        }

#if OTHER_VERSION // andere Version; gebaut wird LoadAuftragInfoForSyncAsync aus src/Services/MobilerMonteur/MobilerMonteurService.Sync.cs (passt zu DtoMobilerMonteurAuftragSyncInfo)
        public async Task<IEnumerable<DtoMobilerMonteurAuftragSyncInfo>> LoadAuftragInfoForSyncAsync()
        {
            var infos = await LoadAuftragInfosAsync<DtoMobilerMonteurAuftragSyncInfo>(
                null,
                cfg => cfg.CreateMapRespectAttribute<MontJourn, DtoMobilerMonteurAuftragInfo>()
                .ForConditionalMemberMapping2ToMontJourn(montageauftrag => montageauftrag.MengeMaterial.GetValueOrDefault(0) <= 0)
                .ForMemberMapping2ToMontJourn(montageauftrag => montageauftrag.MengeMaterial, info => InfoConverter.GetVomKundeInAuftragUebernommenZugewieseneArtikel(info))
                .ForMember(info => info.Weiterverwendet, option => option.MapFrom(ma => ma.BackupJournIds != null)));

            foreach (var info in infos)
            {
                info.ListeFehlerMeldungen = await _mobilerMonteurLogbuchService.LoadFehlermeldungenAsync(info.MontageauftragId);
            }
            return infos;
        }
#endif

        private async Task<IEnumerable<TResult>> LoadAuftragInfosAsync<TResult>(int? montJournId = null, params Action<global::AutoMapper.IMapperConfigurationExpression>[] zusaetzlicheMappings) where TResult : DtoMobilerMonteurAuftragInfo
        {
            _logger.LogTrace("{Method} ({montJournId})", nameof(LoadAuftragInfosAsync), montJournId);

            var dtoMobilerMonteurAuftragInfos = await LoadAuftragInfosOhneEinsaetzeAsync<TResult>(montJournId, zusaetzlicheMappings);
            if (montJournId != null && !dtoMobilerMonteurAuftragInfos.Any())
            {
                throw new AlvedorDataException($"Es wurde keine Auftraginfo für {montJournId} gefunden.");
            }

            await PatchLetzterEinsatzAsync(dtoMobilerMonteurAuftragInfos);
            await PatchGeolocationAsync(dtoMobilerMonteurAuftragInfos);
            return dtoMobilerMonteurAuftragInfos;
        }

        public async Task<IEnumerable<DtoMobilerMonteurAuftragHistorieInfo>> LoadAuftragHistorieAdresseAsync(string lieferadresse)
        {
            _logger.LogTrace("{Method}({lieferadresse})", nameof(LoadAuftragHistorieAdresseAsync), lieferadresse);

            Expression<Func<MontJourn, bool>> filterExpr = m =>
                            m.AdrNrGes == lieferadresse;
            return await LoadAuftragInfoHistorienAsync(filterExpr);
        }

        public async Task<IEnumerable<DtoMobilerMonteurAuftragHistorieInfo>> LoadAuftragHistorieVorgangAsync(string vorgangsnummer, VorgangsArt vorgangsart)
        {
            _logger.LogTrace("{Method}({vorgangsnummer}, {vorgangsart})", nameof(LoadAuftragHistorieVorgangAsync), vorgangsnummer, vorgangsart);
            Expression<Func<MontJourn, bool>> filterExpr = m =>
                vorgangsart == VorgangsArt.Anlage ? m.WAnlagenNr == vorgangsnummer : m.VorgangsNr == vorgangsnummer;
            return await LoadAuftragInfoHistorienAsync(filterExpr);
        }

        public async Task<DtoMobilerMonteurAuftragHistorieInfoAnzahl> LoadAuftragHistorieAdresseAnzahlAsync(string lieferadresse)
        {
            _logger.LogTrace("{Method}({lieferadresse})", nameof(LoadAuftragHistorieAdresseAnzahlAsync), lieferadresse);

            Expression<Func<MontJourn, bool>> filterExpr = m => m.AdrNrGes == lieferadresse;
            return await LoadAuftragInfoHistorienAnzahlAsync(filterExpr);
        }

        public async Task<DtoMobilerMonteurAuftragHistorieInfoAnzahl> LoadAuftragHistorieVorgangAnzahlAsync(string vorgangsnummer, VorgangsArt vorgangsart)
        {
            _logger.LogTrace("{Method}({vorgangsnummer}, {vorgangsart})", nameof(LoadAuftragHistorieVorgangAnzahlAsync), vorgangsnummer, vorgangsart);

            Expression<Func<MontJourn, bool>> filterExpr = m => vorgangsart == VorgangsArt.Anlage ? m.WAnlagenNr == vorgangsnummer : m.VorgangsNr == vorgangsnummer;
            return await LoadAuftragInfoHistorienAnzahlAsync(filterExpr);
        }
        #endregion

        #region Arbeitsvorrat
        public async Task<IEnumerable<DtoMobilerMonteurAuftragInfo>> LoadArbeitsvorratAsync(DtoMobilerMonteurArbeitsvorratFilter filter)
        {
            _logger.LogTrace("{Method}({filter})", nameof(LoadArbeitsvorratAsync), filter);

            await _rechtService.EnsureZugriffAsync(Recht.Arbeitsvorrat, RechtLevel.Lesen);

            var auftraege = await LoadAuftragInfosOhneEinsaetzeAsync(filter);
            await PatchLetzterEinsatzAsync(auftraege);
            await PatchGeolocationAsync(auftraege);

            return auftraege;
        }

        public async Task<DtoAuftragvorratSummen> LoadSummenArbeitsvorratAsync()
        {
            _logger.LogTrace("{Method}()", nameof(LoadSummenArbeitsvorratAsync));

            await _rechtService.EnsureZugriffAsync(Recht.Arbeitsvorrat, RechtLevel.Lesen);

            var zugeordneteAuftraege = await LoadAuftragVorratSummeOhneEinsaetzeAsync(personalNummer: _benutzerContext.Personalnummer);
            var nichtZugeordneteAuftraege = await LoadAuftragVorratSummeOhneEinsaetzeAsync();

            return new DtoAuftragvorratSummen
            {
                ZugeordneteAuftraege = zugeordneteAuftraege,
                NichtZugeordneteAuftraege = nichtZugeordneteAuftraege,
            };
        }

#if OTHER_VERSION // andere Version; gebaut werden LoadListeAnhaengeAsync aus src/Services/MobilerMonteur/MobilerMonteurService.Anhaenge.cs und LoadDateiAsync aus src/Services/MobilerMonteur/MobilerMonteurService.VorratSummeDatei.cs (passen zu DtoMobilerMonteurAnhang/DtoImage)
        public async Task<IEnumerable<DtoMobilerMonteurAnhang>> LoadListeAnhaengeAsync(string montageauftragNr)
        {
            _logger.LogTrace($"{nameof(LoadListeAnhaengeAsync)} Starting, auftragsnr:'{montageauftragNr}'");
            var mapperConfig = _mapperConfigurationFactory.AddTypeConfigurationsFromProfile<MobilerMonteurDtoMappingProfile>().CreateConfiguration();
            var mapper = mapperConfig.CreateMapper();

            var auftragsjournal = await _montageAuftragHelperService.GetMontageauftragByNrOrThrowAsync(montageauftragNr, true);
            _logger.LogTrace($"{nameof(LoadListeAnhaengeAsync)} auftragsjournal-id:'{auftragsjournal.MontJournId}'");

            var anhaenge = await _ctx.MontJournAnhang
                .Include(ma => ma.MontAnhTab)
                .Include(ma => ma.Instance)
                .Where(m => m.MontageAuftragsJournalId == auftragsjournal.MontJournId)
                .ToListAsync();

            //Wenn Ami-Anhang angehängt ist, std. Kundendaten immer dabeigeben
            var montaufgaben = await _ctx.MontJournAuftrag
                .Where(m => m.MontageAuftragsJournalId == auftragsjournal.MontJournId)
                .ToListAsync();
            if (montaufgaben.Any())
            { 
                foreach(var montaufgabe in montaufgaben)
                {
                    montaufgabe.AuftragErstellt = new System.Nullable<DateTime>(System.DateTime.Now);
                }
                var amiAnhang = await _ctx.MontAnhTab.Where(ma => 1 == ma.MontAnhTabId).FirstOrDefaultAsync();
                if (amiAnhang != null)
                {
                    anhaenge.Add(new Alvedor.Api.Model.Entities.Montageauftragsjournal.MontJournAnhang
                    {
                        MontAnhTabId = amiAnhang.MontAnhTabId,
                        MontAnhTab = amiAnhang,
                        Eingetragen = System.DateTime.Now,

                    });
                }
            }

            var anhangeListe = anhaenge.OrderByDescending(m => m.Eingetragen).ToList();
            var ergebnis = new List<DtoMobilerMonteurAnhang>();
            foreach (var dto in anhangeListe.Select(mapper.Map<MontJournAnhang, DtoMobilerMonteurAnhang>))
            {
                await _mobilerMonteurAnhangService.PatchAnhangAsync(dto);
                ergebnis.Add(dto);
            }
            return ergebnis;
        }

        public async Task<DtoImage> LoadDateiAsync(int anhangId)
        {
            _logger.LogTrace("{Method} ({anhangId})", nameof(LoadDateiAsync), anhangId);

            var result = await _ctx.MontJournAnhang
                .Include(m => m.MontAnhTab)
                .Select(m => new
                {
                    AnhangId = m.MontJournAnhangId,
                    Binaerdaten = m.MontAnhTab != null ? m.MontAnhTab.MontAnhang : null,
                    Dateiname = m.MontAnhTab != null ? m.MontAnhTab.TifName : null
                })
                .FirstOrDefaultAsync(m => m.AnhangId == anhangId);

            if (result == null)
            {
                throw new AlvedorDataException($"Anhang mit der Id: {anhangId} wurde nicht gefunden!");
            }

            if (result.Binaerdaten == null)
            {
                throw new AlvedorApplicationException($"Die Binaerdaten vom Anhang mit der Id: {anhangId} wurden nicht gefunden!");
            }

            if (string.IsNullOrEmpty(result.Dateiname))
            {
                throw new AlvedorApplicationException($"Der Anhang mit der Id: {anhangId} hat keinen Dateinamen!");
            }

            var dateiendung = Path.GetExtension(result.Dateiname);
            if (string.IsNullOrEmpty(dateiendung))
            {
                throw new AlvedorApplicationException($"Der Anhang mit der Id: {anhangId} hat keine Dateiendung!");
            }

            if ((_contentTypeProvider.TryGetContentType(result.Dateiname, out var mimeType) == false) || mimeType == null)
            {
                throw new AlvedorApplicationException($"Der MIME Type für den Anhang {result.Dateiname} konnte nicht ermittel werden!");
            }

            var dateityp = mimeType.Split("/").ElementAt(0);
            System.Drawing.Image image;
            if (dateityp == "image")
            {
                var ms = new MemoryStream(result.Binaerdaten);
                image = System.Drawing.Image.FromStream(ms);
            }
            else
            {
                throw new AlvedorDataException($"Der Anhang mit der Dateiendung: {dateiendung} ist nicht anzeigbar!");
            }

            return new DtoImage { Image = image };
        }
#endif
        #endregion

        #region Auftraege aktualisieren
#if OTHER_VERSION // andere Version; gebaut wird TakeMontageauftragAusArbeitsvorratAsync aus src/Services/MobilerMonteur/MobilerMonteurService.ArbeitsvorratUebernehmen.cs
        public async Task TakeMontageauftragAusArbeitsvorratAsync(int montageauftragId)
        {
            _logger.LogTrace("{Method} ({montageauftragId})", nameof(TakeMontageauftragAusArbeitsvorratAsync), montageauftragId);

            var montageauftrag = await _ctx.MontJourn
                               .Where(m => m.MontJournId == montageauftragId)
                               .FirstOrDefaultAsync();

            EnsureMontageauftragVorhanden(montageauftragId, montageauftrag);

            EnsureMontageauftragBeimMobMonteur(montageauftragId, montageauftrag);

            EnsureHauptmonteurInMontageauftragNichtVergeben(montageauftrag, _benutzerContext.Personalnummer);

            //Dirty Hack to solve Problem
            var terminId = await _montageAuftragHelperService.REMOVE_ME_GetTerminIdForMontageAuftrag(montageauftragId);

            if (terminId != null)
            {

                var terminRessourceMitarbeiterId = await _montageAuftragHelperService.REMOVE_ME_GetTerminRessorceMitarbeiterIdForMontageAuftrag(_benutzerContext.Personalnummer, terminId.Value);

                if (terminRessourceMitarbeiterId != null)
                {
                    await _montageAuftragHelperService.REMOVE_ME_UpdateMontJournTerminId(montageauftragId, terminRessourceMitarbeiterId.Value);

                }
            }
            await _montageAuftragHelperService.AssignMontageauftragToMonteurAsync(montageauftrag, _benutzerContext.Anmeldekuerzel, _benutzerContext.Personalnummer);

            await _mobilerMonteurLogbuchService.AddEintragAsync(montageauftragId, LogbuchStatus.AuftragAngenommen);
            await _mobilerMonteurLogbuchService.AddEintragAsync(montageauftragId, LogbuchStatus.Reparaturtermin, montageauftrag.RepTerminNeu);
        }
#endif

        public async Task<DateTime> SaveMontageauftragAbschlussinfosAsync(int montageauftragId, DtoMobilerMonteurAuftragAbschluss abschlussInfos)
        {
            _logger.LogTrace("{Method} ({montageauftragId}, {abschlussInfos})", nameof(SaveMontageauftragAbschlussinfosAsync), montageauftragId, abschlussInfos);

            try
            {
                var montageauftrag = await _ctx.MontJourn
                           .Where(m => m.MontJournId == montageauftragId)
                           .FirstOrDefaultAsync();

                EnsureMontageauftragVorhanden(montageauftragId, montageauftrag);

                EnsureMontageauftragBeimMobMonteur(montageauftragId, montageauftrag);

                EnsureHauptmonteurMontageauftrag(montageauftrag, _benutzerContext.Personalnummer);

                var geaenderDatum = DateTime.Now;
                geaenderDatum = geaenderDatum.AddTicks(-geaenderDatum.Ticks % TimeSpan.TicksPerSecond);

                montageauftrag.AuftrErledigt = abschlussInfos.AbschlussArt;
                montageauftrag.AuftrErledigtZusatz = abschlussInfos.AbschlussZusatz;
                montageauftrag.AuftrAusgefArb = abschlussInfos.AusgefuehrteArbeiten;
                montageauftrag.FolgeauftragBeschreibung = abschlussInfos.FolgeauftragBemerkung;
                montageauftrag.FolgeauftragPlanstunden = abschlussInfos.FolgeauftragPlanstunden;
                montageauftrag.EditDate = geaenderDatum;
                montageauftrag.EditUser = _benutzerContext.Anmeldekuerzel;
                if (abschlussInfos.InterneBemerkung != null)
                {
                    montageauftrag.Bemerkung = abschlussInfos.InterneBemerkung;
                }
                await _ctx.SaveChangesAsync();

                await _mobilerMonteurLogbuchService.AddEintragAsync(montageauftragId, LogbuchStatus.AbschlussinfosUebertragen);
                await _mobilerMonteurLogbuchService.AddEintragAsync(montageauftragId, LogbuchStatus.AuftragAbgeschlossen);

                return geaenderDatum;
            }
            catch (DbUpdateException e)
            {
                throw new AlvedorInvalidOperationException($"Der Montageauftrag mit der Id: {montageauftragId} konnte nicht geaendert werden.", e);
            }
        }

        public async Task ResetMontageauftragAsync(int montageauftragId)
        {
            _logger.LogTrace("{Method} ({montageauftragId})", nameof(ResetMontageauftragAsync), montageauftragId);

            try
            {
                using (var dbContextTransaction = _ctx.OpenSerializableTransaction())
                {
                    var montageauftrag = await _ctx.MontJourn
                           .Where(m => m.MontJournId == montageauftragId)
                           .FirstOrDefaultAsync();

                    EnsureMontageauftragVorhanden(montageauftragId, montageauftrag);

                    EnsureMontageauftragBeimMobMonteur(montageauftragId, montageauftrag);

                    EnsureHauptmonteurMontageauftrag(montageauftrag, _benutzerContext.Personalnummer);

                    montageauftrag.MOBStatus = MobStatus.Offline;
                    montageauftrag.AuftrErledigt = Abschlussart.NichtFestgelegt;
                    montageauftrag.AuftrErledigtZusatz = null;
                    montageauftrag.AuftrAusgefArb = null;
                    montageauftrag.FolgeauftragBeschreibung = null;
                    montageauftrag.FolgeauftragPlanstunden = null;
                    montageauftrag.EditDate = DateTime.Now;
                    montageauftrag.EditUser = _benutzerContext.Anmeldekuerzel;

                    await _zeiterfassungService.DeleteZeitmeldungenAsync(montageauftragId);

                    await _montageauftragPositionService.DeleteVomMobilenMonteurHinzugefuegtePositionenAsync(montageauftragId);

                    await _mobilerMonteurAnhangService.DeleteAllMobilerMonteurAnhaengeExceptOneWayAsync(montageauftragId);

                    await _ctx.SaveChangesAsync();

                    await _mobilerMonteurLogbuchService.AddEintragAsync(montageauftragId, LogbuchStatus.AuftragZurueckgesetzt);

                    dbContextTransaction.Commit();
                }
            }
            catch (DbUpdateException e)
            {
                throw new AlvedorInvalidOperationException($"Der Montageauftrag mit der Id: {montageauftragId} konnte nicht geaendert werden.", e);
            }
        }
        #endregion
    }
}
