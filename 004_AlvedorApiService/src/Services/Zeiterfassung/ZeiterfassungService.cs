using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Enums.Zeiterfassung;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Model.Values.Zeiterfassung;
namespace Alvedor.Api.Service.Services.Zeiterfassung
{
    internal partial class ZeiterfassungService : IZeiterfassungService
    {
        private readonly ILogger<ZeiterfassungService> _logger;
        private readonly IAlvedorContext _ctx;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        private readonly IBenutzerContext _benutzerContext;
        private readonly ILohnartService _lohnartService;
        private readonly IProjektService _projektService;
        private readonly IRegieService _regieService;
        private readonly IMontageAuftragService _montageAuftragService;
        private readonly IZeiterfassungEinstellungService _zeiterfassungEinstellungService;
        private readonly ICultureService _cultureService;
        private readonly IZeiterfassungWartungService _zeiterfassungWartungService;
        private readonly IZeiterfassungHelperService _zeiterfassungHelperService;
        private readonly IZeiterfassungValidationService _zeiterfassungValidationService;

        // Constants for default values
        private const int DefaultHauptmonteur = -1;
        private const int TageszeitTaetigkeitsschluessel = -99;
        private const string WartungsvertragKennzeichen = "~V~";

        public ZeiterfassungService(
            ILogger<ZeiterfassungService> logger,
            IAlvedorContext ctx,
            IMapperConfigurationFactory mapperConfigurationFactory,
            IBenutzerContext benutzerContext,
            ILohnartService lohnartService,
            IProjektService projektService,
            IRegieService regieService,
            IMontageAuftragService montageAuftragService,
            IZeiterfassungEinstellungService zeiterfassungEinstellungService,
            ICultureService cultureService,
            IZeiterfassungWartungService zeiterfassungWartungService,
            IZeiterfassungHelperService zeiterfassungHelperService,
            IZeiterfassungValidationService zeiterfassungValidationService)
        {
            _logger = logger;
            _ctx = ctx;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _benutzerContext = benutzerContext;
            _lohnartService = lohnartService;
            _projektService = projektService;
            _regieService = regieService;
            _montageAuftragService = montageAuftragService;
            _zeiterfassungEinstellungService = zeiterfassungEinstellungService;
            _cultureService = cultureService;
            _zeiterfassungWartungService = zeiterfassungWartungService;
            _zeiterfassungHelperService = zeiterfassungHelperService;
            _zeiterfassungValidationService = zeiterfassungValidationService;
        }

        public async Task<IEnumerable<DtoZeitbuchung>> LoadZeitbuchungenAsync(DateTime von, DateTime bis)
        {
            _logger.LogTrace("{Method} ({von}, {bis})", nameof(LoadZeitbuchungenAsync), von, bis);

            var mapper = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapAdresse<DtoAdresse>(false);
                cfg.MapTerminTeilnehmer();
                cfg.MapKategorie();

                cfg.CreateMap<ArbeitszeitProjekt, DtoZeitbuchung>()
                    .MapArbeitszeit()
                    .ForMember(b => b.Vorgangsbetreff, opt => opt.MapFrom(a => a.Projekt.ProjBezeichnung))
                    .ForMember(b => b.Adresse, opt => opt.MapFrom(a => a.Projekt.ProjektAdresse));

                cfg.CreateMap<ArbeitszeitRegie, DtoZeitbuchung>()
                    .MapArbeitszeit()
                    .ForMember(b => b.Vorgangsbetreff, opt => opt.MapFrom(a => a.Regie.ProjBezeichnung))
                    .ForMember(b => b.Adresse, opt => opt.MapFrom(a => a.Regie.ProjektAdresse));

                cfg.CreateMap<ArbeitszeitWartungAnlage, DtoZeitbuchung>()
                    .MapArbeitszeit()
                    .ForMember(b => b.Vorgangsbetreff, opt => opt.MapFrom(a => a.WartungAnlage.Bezeichnung))
                    .ForMember(b => b.Adresse, opt => opt.MapFrom(a => a.WartungAnlage.AnlagenAdresse));

                cfg.CreateMap<Arbeitszeit, DtoZeitbuchung>()
                    .MapArbeitszeit();

                cfg.CreateMap<MontJournMonteureStunden, DtoZeitbuchung>()
                    .MapMontJournMonteureStunden();

                _zeiterfassungWartungService.MapArbeitszeitWartungAuftrag(cfg);
                _zeiterfassungWartungService.MapMontJournWartung(cfg);
            });

            var buchungenProjekt = await _ctx.ArbeitszeitProjekt.LadeZeitbuchungenAsync(von, bis, _benutzerContext.Personalnummer, mapper);
            var buchungenRegie = await _ctx.ArbeitszeitRegie.LadeZeitbuchungenAsync(von, bis, _benutzerContext.Personalnummer, mapper);
            var buchungenWartung = await _ctx.ArbeitszeitWartungAnlage.LadeZeitbuchungenAsync(von, bis, _benutzerContext.Personalnummer, mapper);
            var buchungenWartungAuftrag = await _zeiterfassungWartungService.LadeZeitbuchungenAsync(von, bis, mapper);
            var buchungenSonstiges = await _ctx.Arbeitszeit.LadeZeitbuchungenAsync(von, bis, _benutzerContext.Personalnummer, mapper, true);

            var zeitbuchungen = await _ctx.MontJournMonteureStunden
                .Where(a => !a.Uebergeben)
                .Where(a => a.PersNr == _benutzerContext.Personalnummer)
                .Where(a => a.Datum >= von.Date && a.Datum < bis.Date.AddDays(1d).Date)
                .ProjectTo<DtoZeitbuchung>(mapper)
                .ToListAsync();

            var montjournIds = zeitbuchungen.Select(i => i.MontJournId).Distinct();

            var montejournEintraege = await _ctx.MontJourn
                .Where(m => montjournIds.Contains(m.MontJournId))
                .ProjectTo<DtoMontjournalEintrag>(mapper)
                .ToListAsync();

            foreach (var zeitbuchung in zeitbuchungen)
            {
                var montejournEintrag = montejournEintraege.First(o => o.MontJournId == zeitbuchung.MontJournId);

                zeitbuchung.AusZeitApp = montejournEintrag.AusZeitApp;
                zeitbuchung.Vorgangsart = montejournEintrag.VorgangArt;
                zeitbuchung.Vorgangsnummer = montejournEintrag.VorgangNummer;
                zeitbuchung.Adresse = montejournEintrag.Adresse;
                zeitbuchung.Vorgangsbetreff = !string.IsNullOrEmpty(montejournEintrag.VorgangBetreff)
                    ? montejournEintrag.VorgangBetreff
                    : zeitbuchung.Vorgangsbetreff;
            }

            return buchungenProjekt
                .Concat(buchungenRegie)
                .Concat(buchungenWartung)
                .Concat(buchungenWartungAuftrag)
                .Concat(buchungenSonstiges)
                .Concat(zeitbuchungen)
                .OrderBy(p => p.Start);
        }

        public async Task<DtoZeiterfassungSetup> GetSetup()
        {
            _logger.LogTrace("{Method})", nameof(GetSetup));

            return new DtoZeiterfassungSetup
            {
                Taetigkeiten = await _lohnartService.LoadTaetigkeitenAsync(),
                Lohnarten = await _lohnartService.LoadLohnartenAsync(),
                Einstellungen = (await _zeiterfassungEinstellungService.LoadEinstellungenAsync()).Grunddaten,
                TageszeitTaetigkeitsschluessel = TageszeitTaetigkeitsschluessel,

                Lookups =
                {
                    Fehlernummern = GetFehlernummernLookup().AsSetupLookup(),
                    ZeitkontoEintragArten = GetZeitKontoEintragArtenLookup().AsSetupLookup()
                }
            };
        }

        public IDictionary<Fehlernummer, string> GetFehlernummernLookup()
        {
            return new Dictionary<Fehlernummer, string>
            {
                { Fehlernummer.TagAbgeschlossen, "Zeitmeldung für den gewählten Tag ist bereits abgeschlossen." },
                { Fehlernummer.PersNrNichtExistent, "Personalnummer existiert nicht." },
                { Fehlernummer.TaetigkeitSchluesselNichtExistent, "Tätigkeitsschlüssel existiert nicht." },
                { Fehlernummer.LohnArtNichtExistent, "Lohnart existiert nicht." },
                { Fehlernummer.UngueltigeFesteLohnart, "Ungültige Feste Lohnart." },
                { Fehlernummer.UngueltigerVorgang, "Ungültiger Vorgang." },
            };
        }

        public Task<DateTime?> GetLetztenAbgeschlossenenTagAsync(int personalnummer)
        {
            _logger.LogTrace("{Method} ({personalnummer}))", nameof(GetLetztenAbgeschlossenenTagAsync), personalnummer);

            return _ctx.MontJournMonteureStunden
                .Where(p => p.PersNr == personalnummer)
                .Where(p => p.AusZeitApp == ZeitAppHerkunft.Ausloesung)
                .Where(p => p.Lohnart.VerarbMerker != VerarbeitungsMerker.Projekt &&
                            p.Lohnart.VerarbMerker != VerarbeitungsMerker.Regie)
                .OrderByDescending(p => p.Datum)
                .Select(p => p.Datum)
                .FirstOrDefaultAsync();
        }

#if OTHER_VERSION // andere Version der Vorgangssuche (DtoSearchResultZeiterfassungKomplett mit MontAuftraege/Projekte/Regie/Wartung, MontJourn.MajzStatus, Projekt.Status … gibt es nicht); gebaut werden die Methoden aus ZeiterfassungService.Suche.cs
        public async Task<DtoSearchResultZeiterfassungKomplett> SearchVorgaengeAktiveAsync(string searchTerm)
        {
            _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchVorgaengeAktiveAsync), searchTerm);

            var mapper = CreateMapperSearchVorgaenge();

            var montAuftraege = new List<DtoSearchResultZeiterfassungMaj>();
            var projekte = new List<string>();
            var regie = new List<string>();
            var wartung = new List<string>();
            var buchungAufNochNichtEingegangene = false;
            var buchungAufAbgeschlossene = false;

            // Montageaufträge
            var einstellungen = await _zeiterfassungEinstellungService.LoadEinstellungenAsync();

            buchungAufNochNichtEingegangene = einstellungen.Grunddaten.BuchungAufNochNichtEingegangeAuftraege;
            buchungAufAbgeschlossene = einstellungen.Grunddaten.BuchungAufAbgeschlosseneAuftraege;

            var montAuftraegeQuery = _ctx.MontJourn
                .Where(a => a.MajzStatus != Alvedor.Api.Model.Values.Montageauftrag.Status.Geschlossen)
                .Where(a => a.Vorgangsart != Alvedor.Api.Model.Values.Montageauftrag.Vorgangsart.Sonstiges) // Kein Sonstiges bei Zeiterfassung!!!
                .Where(a => !string.IsNullOrWhiteSpace(a.VorgangsNr))
                .WhereSearchTerm(searchTerm)
                .WhereBuchungAufNichtEingegangeneVorgaenge(buchungAufNochNichtEingegangene)
                .WhereBuchungAufAbgeschlosseneVorgaenge(buchungAufAbgeschlossene);

            montAuftraege = await montAuftraegeQuery
                .ProjectTo<DtoSearchResultZeiterfassungMaj>(mapper)
                .ToListAsync();

            foreach (var montAuftrag in montAuftraege)
            {
                int montJournId = montAuftrag.MontJournId;

                var projekteQuery = _ctx.Projekt
                    .Where(a => a.Status == ProjektHauptstatus.Beauftragt || a.Status == ProjektHauptstatus.AbschlussInBearbeitung)
                    .WhereSearchTerm(searchTerm)
                    .WhereBuchungAufNichtEingegangeneVorgaenge(buchungAufNochNichtEingegangene, [
                        ProjektHauptstatus.Beauftragt, ProjektHauptstatus.AbschlussInBearbeitung
                    ])
                    .WhereBuchungAufAbgeschlosseneVorgaenge(buchungAufAbgeschlossene);

                var projekteTemp = await projekteQuery
                    .Where(p => p.Lv == montJournId)
                    .Select(a => a.ProjBezeichnung)
                    .ToListAsync();

                projekte.AddRange(projekteTemp);

                var regieQuery = _ctx.Regie
                    .Where(a => a.Status != RegieHauptStatus.NichtBeauftragt && a.Status != RegieHauptStatus.Abgeschlossen)
                    .WhereSearchTerm(searchTerm)
                    .WhereBuchungAufNichtEingegangeneVorgaenge(buchungAufNochNichtEingegangene, [RegieHauptStatus.ErfassungNochNichtAbgeschlossen])
                    .WhereBuchungAufAbgeschlosseneVorgaenge(buchungAufAbgeschlossene);

                var regieTemp = await regieQuery
                    .Where(p => p.LvId.HasValue && p.LvId.Value == montJournId)
                    .Select(a => a.ProjBezeichnung)
                    .ToListAsync();

                regie.AddRange(regieTemp);
            }

            // Von Montageaufträgen wiederum die Wartungsvertrag-Aufträge ermitteln
            foreach (var montAuftragIt in montAuftraege)
            {
                var regiesQuery = _ctx.WartAuftraege
                    .Include(p => p.Anlage)
                    .Where(a => a.FremdAuftragsNr == montAuftragIt.Vorgangsnummer)
                    .WhereBussinesRegionAllowed();

                var regies = await regiesQuery
                    .Select(r => r.AnlageNr)
                    .Distinct()
                    .ToListAsync();

                foreach (var regieItem in regies)
                {
                    var uniqueRegie = await _ctx.WartAuftraege
                        .FirstAsync(u => u.AnlageNr == regieItem);

                    var wartungsid = uniqueRegie.WartungsId;

                    // Zu allen Anlagen nach den Wartungsvertragsaufträgen suchen
                    var montJourWidWartung = _ctx.WartAuftraege
                        .Where(a => a.AnlageNr == regieItem)
                        .Where(a => a.WartungsId == wartungsid)
                        .Where(a => a.MajJournalId != null)
                        .WhereWarungsverwaltungAllowed();

                    var idList = await montJourWidWartung
                        .Select(a => a.MajJournalId.Value)
                        .ToListAsync();

                    var wartungAuftraegeSearchQuery = _ctx.MontJourn.Where(c =>
                        c.Montageauftragsnummer.Substring(0, 3) != WartungsvertragKennzeichen &&
                        c.Vorgangsart != Vorgangsart.Sonstiges && idList.Contains(c.MontJournId));

                    wartung = await wartungAuftraegeSearchQuery
                        .ProjectTo<string>(mapper)
                        .ToListAsync();
                }
            }

            var komplett = new DtoSearchResultZeiterfassungKomplett
            {
                MontAuftraege = montAuftraege.Distinct(e => e.MontJournId).ToList(),
                Wartung = wartung,
                Projekte = projekte,
                Regie = regie
            };

            return komplett;
        }

        public async Task<DtoSearchResultZeiterfassungKomplett> SearchVorgaengeInaktiveAsync(string searchTerm)
        {
            _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchVorgaengeInaktiveAsync), searchTerm);

            var mapper = CreateMapperSearchVorgaenge();

            var montAuftraege = new List<DtoSearchResultZeiterfassungMaj>();
            var projekte = new List<string>();
            var regie = new List<string>();
            var wartung = new List<string>();
            var buchungAufNochNichtEingegangene = false;
            var buchungAufAbgeschlossene = false;

            // Montageaufträge
            var einstellungen = await _zeiterfassungEinstellungService.LoadEinstellungenAsync();

            buchungAufNochNichtEingegangene = einstellungen.Grunddaten.BuchungAufNochNichtEingegangeAuftraege;
            buchungAufAbgeschlossene = einstellungen.Grunddaten.BuchungAufAbgeschlosseneAuftraege;

            var montAuftraegeQuery = _ctx.MontJourn
                .Where(a => a.MajzStatus == Status.Geschlossen)
                .Where(a => a.Vorgangsart != Vorgangsart.Sonstiges && a.Vorgangsart != Vorgangsart.Projekt &&
                            a.Vorgangsart != Vorgangsart.Regie) // Kein Sonstiges bei Zeiterfassung!!!
                .Where(a => !string.IsNullOrWhiteSpace(a.VorgangsNr))
                .WhereSearchTerm(searchTerm)
                .WhereBuchungAufNichtEingegangeneVorgaenge(buchungAufNochNichtEingegangene)
                .WhereBuchungAufAbgeschlosseneVorgaenge(buchungAufAbgeschlossene);

            montAuftraege = await montAuftraegeQuery
                .ProjectTo<DtoSearchResultZeiterfassungMaj>(mapper)
                .ToListAsync();

            var nochNichtEingegangene = new[] { ProjektHauptstatus.Beauftragt, ProjektHauptstatus.AbschlussInBearbeitung };

            var projekteQuery = _ctx.Projekt
                .Where(a => a.Status != ProjektHauptstatus.Beauftragt &&
                            a.Status != ProjektHauptstatus.KalkulationAnfrage &&
                            a.Status != ProjektHauptstatus.KalkulationAbgeschlossen &&
                            a.Status != ProjektHauptstatus.AbschlussInBearbeitung)
                .WhereSearchTerm(searchTerm)
                .WhereBuchungAufNichtEingegangeneVorgaenge(buchungAufNochNichtEingegangene, nochNichtEingegangene)
                .WhereBuchungAufAbgeschlosseneVorgaenge(buchungAufAbgeschlossene);

            projekte = await projekteQuery
                .Where(p => montAuftraege.Any(m => m.MontJournId == p.Lv))
                .Select(a => a.ProjBezeichnung)
                .ToListAsync();

            var regieQuery = _ctx.Regie
                .Where(a => a.Status.Value == RegieHauptStatus.NichtBeauftragt ||
                            a.Status.Value == RegieHauptStatus.Abgeschlossen)
                .WhereSearchTerm(searchTerm)
                .WhereBuchungAufNichtEingegangeneVorgaenge(buchungAufNochNichtEingegangene, [
                    RegieHauptStatus.ErfassungNochNichtAbgeschlossen
                ])
                .WhereBuchungAufAbgeschlosseneVorgaenge(buchungAufAbgeschlossene);

            regie = await regieQuery
                .Where(p => p.LvId.HasValue && montAuftraege.Any(m => m.MontJournId == p.LvId.Value))
                .Select(a => a.ProjBezeichnung)
                .ToListAsync();

            var komplett = new DtoSearchResultZeiterfassungKomplett
            {
                MontAuftraege = montAuftraege,
                Wartung = wartung,
                Projekte = projekte,
                Regie = regie
            };

            return komplett;
        }
#endif

        public async Task<IEnumerable<DtoSearchResultZeiterfassungTermin>> SearchTerminVorgaengeAsync(
            DateTime von,
            DateTime bis)
        {
            _logger.LogTrace("{Method} ({von}, {bis})", nameof(SearchTerminVorgaengeAsync), von, bis);

            von = von.Date;
            bis = bis.Date.AddDays(1d);

            var mapper = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapAdresse<DtoAdresse>(false);
                _zeiterfassungWartungService.MapTerminVorgaenge(cfg);
                cfg.MapTerminTeilnehmer();
            });

            // Termin-Vorgangsuche
            var einstellungen = await _zeiterfassungEinstellungService.LoadEinstellungenAsync();

            var buchungAufNochNichtEingegangene = einstellungen.Grunddaten.BuchungAufNochNichtEingegangeAuftraege;
            var buchungAufAbgeschlossene = einstellungen.Grunddaten.BuchungAufAbgeschlosseneAuftraege;

            var terminVorgaengeQuery = _zeiterfassungWartungService.WhereBuchungAufAbgeschlosseneVorgaenge(_ctx.MontStrgTermine, buchungAufAbgeschlossene);

            return await _zeiterfassungWartungService.GetTerminVorgaengeAsync(von, bis, terminVorgaengeQuery, buchungAufNochNichtEingegangene, mapper);
        }

        public async Task<IEnumerable<DtoSearchResultZeiterfassungTermin>> SearchTerminVorgaengeNaechsterFaelligerTagAsync(
            DateTime startDatum)
        {
            _logger.LogTrace("{Method} ({startDatum})", nameof(SearchTerminVorgaengeNaechsterFaelligerTagAsync), startDatum);

            var von = startDatum;
            var bis = startDatum.Date.AddDays(1d);

            // Termin Vorgangsuche
            var einstellungen = await _zeiterfassungEinstellungService.LoadEinstellungenAsync();

            var buchungAufNochNichtEingegangene = einstellungen.Grunddaten.BuchungAufNochNichtEingegangeAuftraege;
            var buchungAufAbgeschlossene = einstellungen.Grunddaten.BuchungAufAbgeschlosseneAuftraege;

            var terminVorgaengeQuery = _zeiterfassungWartungService
                .WhereBuchungAufAbgeschlosseneVorgaenge(_ctx.MontStrgTermine, buchungAufAbgeschlossene)
                .WhereBuchungAufNichtEingegangeneVorgaenge(buchungAufNochNichtEingegangene);

            var datum = await terminVorgaengeQuery
                .WhereNaechsterTerminFuerVorgaenge(von, bis, _benutzerContext.Anmeldekuerzel,
                    _benutzerContext.Personalnummer);

            if (NaechsterVorgangsTerminAmNaechstenTag(startDatum, datum))
            {
                return await SearchTerminVorgaengeAsync(startDatum.Date.AddDays(1d), startDatum.Date.AddDays(1d));
            }

            var temp = new List<DateTime>();
            if (datum != null) temp.Add(datum.Value);

            if (temp.Count == 0) return [];

            var first = temp.OrderBy(x => x).First();

            if (first.Date < startDatum.Date) first = startDatum;

            return await SearchTerminVorgaengeAsync(first, first);
        }

        private async Task<int> CreateMontJournHeaderIdAsync(DtoZeitmeldung zeitmeldung, ArbeitszeitVorgangsart? vorgangsart)
        {
            var datum = zeitmeldung.Datum;
            var wochentag = datum.ToString("ddd", _cultureService.CurrentCulture);

            string? wartungsanlagennr = "";

            var montjournVorgangsart = vorgangsart switch
            {
                ArbeitszeitVorgangsart.SonstigeZuschlaege => Vorgangsart.Sonstiges,
                ArbeitszeitVorgangsart.Montageauftrag => Vorgangsart.Sonstiges,
                ArbeitszeitVorgangsart.Projekt => Vorgangsart.Projekt,
                ArbeitszeitVorgangsart.Wartung => Vorgangsart.WartungAnlage,
                ArbeitszeitVorgangsart.Regie => Vorgangsart.Regie,
                _ => Vorgangsart.Sonstiges
            };

            if (vorgangsart == ArbeitszeitVorgangsart.Wartung && zeitmeldung.Vorgangsnummer != null)
            {
                wartungsanlagennr = await _zeiterfassungWartungService.GetWartungAnlagenNummerZuAuftrag(zeitmeldung.Vorgangsnummer);
            }

            if (vorgangsart == ArbeitszeitVorgangsart.Montageauftrag)
            {
                var montJournId = await _ctx.MontJourn
                    .Where(m => m.Montageauftragsnummer == zeitmeldung.Vorgangsnummer)
                    .Select(m => m.MontJournId)
                    .FirstOrDefaultAsync();

                if (montJournId > 0) return montJournId;
            }

            MontJourn montjour = montjournVorgangsart ==  Vorgangsart.Regie 
                ? new MontJournRegie()
                : new MontJourn();

            montjour.Montageauftragsnummer = "~" + Guid.NewGuid().ToString("N") + _benutzerContext.Anmeldekuerzel;
            montjour.VorgangsNr = zeitmeldung.Vorgangsnummer;
            montjour.WAnlagenNr = wartungsanlagennr;
            montjour.Vorgangsart = montjournVorgangsart;
            montjour.Betreff = $"bnAppV2-Zeitmeldung für: {zeitmeldung.Datum:d} ({wochentag}) von Monteur: {zeitmeldung.PersonalName} ({zeitmeldung.PersonalNr})";
            montjour.Status = Status.Offen;
            montjour.AuftrErledigt = Abschlussart.Nein;
            montjour.CreateUser = _benutzerContext.Anmeldekuerzel;
            montjour.CreateDate = DateTime.Now;
            montjour.MontageauftragsArt = Auftragsart.Wartung;
            montjour.Hauptmonteur = DefaultHauptmonteur;
            montjour.AdrNrGes = zeitmeldung.AdrNrGes;

            _ctx.MontJourn.Add(montjour);
            await _ctx.SaveChangesAsync();

            return montjour.MontJournId;
        }

        public async Task<DtoZeiterfassungResults> AddZeitmeldungenAsync(
            IList<DtoZeitmeldung> zeitmeldungen,
            bool validateBuchungen = true)
        {
            _logger.LogTrace("{Method} ({zeitmeldungen})", nameof(AddZeitmeldungenAsync), zeitmeldungen);

            DtoZeiterfassungResults rueckgabe;
            IList<DtoZeitmeldung>? gueltigeZeitmeldungen;

            if (validateBuchungen)
            {
                (rueckgabe, gueltigeZeitmeldungen) = await _zeiterfassungValidationService.ValidateZeitmeldungenAsync(zeitmeldungen);
            }
            else
            {
                rueckgabe = new DtoZeiterfassungResults();
                gueltigeZeitmeldungen = zeitmeldungen;
            }

            if (rueckgabe.Error.Any()) return rueckgabe;

            var zuordnungenTaetigkeitKostenart = await _lohnartService.LoadZuordnungenTaetigkeitKostenartAsync();

            // Transaktions-Start
            var dbContextTransaction = _ctx.OpenSerializableTransaction();
            try
            {
                foreach (var zeitmeldung in gueltigeZeitmeldungen.ToList())
                {
                    var vorgangsart = zeitmeldung.Vorgangsart == null
                        ? ArbeitszeitVorgangsart.SonstigeZuschlaege
                        : zeitmeldung.Vorgangsart;

                    var montJournHeaderId = await CreateMontJournHeaderIdAsync(zeitmeldung, vorgangsart);

                    var zeiterfassung =
                        await _zeiterfassungHelperService.CreateMontJournMonteureStundenEntityAsync(montJournHeaderId,
                            zeitmeldung, zuordnungenTaetigkeitKostenart);

                    _ctx.MontJournMonteureStunden.Add(zeiterfassung);
                    await _ctx.SaveChangesAsync();

                    zeitmeldung.ServerId = zeiterfassung.MontJournMonteureStundenId;
                }

                // Transaktions-Ende (Erfolg)
                dbContextTransaction.Commit();

                gueltigeZeitmeldungen.ToList().ForEach(x => rueckgabe.Success.Add(new DtoZeiterfassungResultSuccess
                {
                    ClientId = x.ClientId,
                    ServerId = x.ServerId,
                    PersonalNr = x.PersonalNr
                }));

                return rueckgabe;
            }
            finally
            {
                dbContextTransaction?.Dispose();
            }
        }

        public async Task DeleteZeitmeldungenAsync(int montJournId)
        {
            _logger.LogTrace("{Method} ({montJournId})", nameof(DeleteZeitmeldungenAsync), montJournId);

            var zeitmeldungen = await _ctx.MontJournMonteureStunden
                .Where(x => x.MontJournId == montJournId)
                .ToListAsync();

            if (!zeitmeldungen.Any()) return;

            _ctx.MontJournMonteureStunden.RemoveRange(zeitmeldungen);
            await _ctx.SaveChangesAsync();
        }

        private IDictionary<ZeitkontoEintragArt, string> GetZeitKontoEintragArtenLookup()
        {
            return new Dictionary<ZeitkontoEintragArt, string>
            {
                { ZeitkontoEintragArt.Projekt, "P" },
                { ZeitkontoEintragArt.Regie, "R" },
                { ZeitkontoEintragArt.Wartung, "W" },
                { ZeitkontoEintragArt.WartungAnlage, "WA" },
                { ZeitkontoEintragArt.SonstigeZuschlaege, "-" },
                { ZeitkontoEintragArt.SonstigeS, "S" },
                { ZeitkontoEintragArt.SonstigeK, "K" },
                { ZeitkontoEintragArt.SonstigeU, "U" },
                { ZeitkontoEintragArt.SonstigeEZ, "G" }
            };
        }

        /// <summary>
        /// Erstellt einen konfigurierten Mapper für SearchVorgängeAktiveAsync/
        /// SearchVorgaengeInaktiveAsync
        /// </summary>
        private IConfigurationProvider CreateMapperSearchVorgaenge()
        {
            return _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapAdresse<DtoAdresse>(false);

                cfg.CreateMap<Model.Entities.Projekt.Projekt, DtoSearchResultZeiterfassung>()
                    .ForMember(r => r.Vorgangsart, opt => opt.MapFrom(_ => SearchResultVorgangsart.Projekt))
                    .ForMember(r => r.Kategorie, opt => opt.MapFrom(p => p.Kategorie.KategorieBez))
                    .MapSearchResultZeiterfassung();

                cfg.CreateMap<Model.Entities.Regie.RegieBase, DtoSearchResultZeiterfassung>()
                    .ForMember(r => r.Vorgangsart, opt => opt.MapFrom(p =>
                        p.Wartung
                            ? SearchResultVorgangsart.Wartung
                            : SearchResultVorgangsart.Regie))
                    .ForMember(r => r.Kategorie, opt => opt.MapFrom(p => p.Kategorie.KategorieBez))
                    .MapSearchResultZeiterfassung();

                cfg.CreateMap<Model.Entities.Wartung.WartAuftraege, DtoSearchResultZeiterfassung>()
                    .ForMember(r => r.Vorgangsart, opt => opt.MapFrom(_ => SearchResultVorgangsart.Wartung))
                    .ForMember(r => r.Kategorie, opt => opt.MapFrom(p => p.Kategorie.KategorieBez))
                    .ForMember(r => r.Vorgangsnummer, opt => opt.MapFrom(p => p.AuftragsNr))
                    .ForMember(r => r.Betreff, opt => opt.MapFrom(p => p.Betreff))
                    .ForMember(r => r.Auftraggeber, opt => opt.MapFrom(p => p.Auftraggeber))
                    .ForMember(r => r.ExtAuftragsNummer, opt => opt.MapFrom(p => p.ExtAuftragsNr))
                    .ForMember(r => r.Adresse, opt => opt.MapFrom(p => p.Anlage.AnlagenAdresse))
                    .ForMember(r => r.Anlage, opt => opt.MapFrom(p => p.AnlageDatum.GetValueOrDefault()));


                cfg.CreateMap<MontJourn, DtoSearchResultZeiterfassung>()
                    .ForMember(r => r.Vorgangsart, opt => opt.MapFrom(_ => SearchResultVorgangsart.Montageauftrag))
                    .ForMember(r => r.Kategorie, opt => opt.MapFrom(p => p.Kategorie.KategorieBez))
                    .ForMember(r => r.Vorgangsnummer, opt => opt.MapFrom(p => p.Montageauftragsnummer))
                    .ForMember(r => r.Betreff, opt => opt.MapFrom(p => p.Betreff))
                    .ForMember(r => r.Auftraggeber, opt => opt.MapFrom(p => p.AuftrGeber))
                    .ForMember(r => r.ExtAuftragsNummer, opt => opt.MapFrom(p => p.ExtAuftragsNummer))
                    .ForMember(r => r.Adresse, opt => opt.MapFrom(p => p.Adresse))
                    .ForMember(r => r.Anlage, opt => opt.MapFrom(p => p.CreateDate.GetValueOrDefault()));

                cfg.CreateMap<MontJourn, DtoSearchResultZeiterfassungMaj>();
            });
        }

        private bool NaechsterVorgangsTerminAmNaechstenTag(DateTime dateTime, DateTime? termindatum)
        {
            return termindatum != null && dateTime.Date.AddDays(1d) == termindatum.Value.Date;
        }
    }
}
