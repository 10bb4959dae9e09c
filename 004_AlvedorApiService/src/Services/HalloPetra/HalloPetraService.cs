/*
 * Gathers everything known about a caller from a phone number: the addresses the current user may
 * see whose contacts match one of the number's variants, and for each of them its activities, open
 * orders, unpaid invoices and upcoming appointments. LoadAnruferInformationAsync drives the flow.
 * It turns the number into candidate forms, loads the matching addresses and collects their
 * AdrNrGes keys. It then runs one query per topic against that key list and finally sorts the
 * results back to each address in memory. Most queries chain restriction expressions from
 * IRechtService as extra Where clauses before AutoMapper projects them. GetSetupAsync separately
 * merges lookup lists from the address and activity services.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Journal;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Aktivitaetenverwaltung;
using Alvedor.Api.Service.Dto.HalloPetra;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.HalloPetra.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.HalloPetra
{
    /// <summary>
    /// Holds no state beyond the injected services; every call builds its own mapper configuration
    /// and queries, so nothing carries over between requests.
    /// </summary>
    internal class HalloPetraService : IHalloPetraService
    {
        private readonly ILogger<HalloPetraService> _logger;
        private readonly IAlvedorContext _ctx;
        private readonly IRechtService _rechtService;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        private readonly ITelefonnummerService _telefonnummerService;
        private readonly IAktivitaetenRechtService _aktivitaetenRechtService;
        private readonly Security.Contracts.IBenutzerContext _benutzerContext;
        private readonly IGrunddatenService _grunddatenService;
        private readonly IAdresseService _adresseService;
        private readonly IAktivitaetenverwaltungService _aktivitaetenService;
        private readonly IAktivitaetenService _aktivitaetenStatusService;
        public HalloPetraService(
            ILogger<HalloPetraService> logger,
            IAlvedorContext ctx,
            IRechtService rechtService,
            IMapperConfigurationFactory mapperConfigurationFactory,
            ITelefonnummerService telefonnummerService,
            IAktivitaetenRechtService aktivitaetenRechtService,
            Security.Contracts.IBenutzerContext benutzerContext,
            IGrunddatenService grunddatenService,
            IAdresseService adresseService,
            IAktivitaetenverwaltungService aktivitaetenService,
            IAktivitaetenService aktivitaetenStatusService)
        {
            _logger = logger;
            _ctx = ctx;
            _rechtService = rechtService;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _telefonnummerService = telefonnummerService;
            _aktivitaetenRechtService = aktivitaetenRechtService;
            _benutzerContext = benutzerContext;
            _grunddatenService = grunddatenService;
            _adresseService = adresseService;
            _aktivitaetenService = aktivitaetenService;
            _aktivitaetenStatusService = aktivitaetenStatusService;
        }

        /// <summary>
        /// The two setups are awaited one after the other, then reshaped into one DTO. The status
        /// lookup comes from a synchronous service call and the Anlagenart lookup from the local
        /// dictionary; AsSetupLookup converts both.
        /// </summary>
        public async Task<DtoSetup> GetSetupAsync()
        {
            _logger.LogTrace("{Method}", nameof(GetSetupAsync));

            var adresseSetup = await _adresseService.GetSetupAsync();
            var aktivitaetenSetup = await _aktivitaetenService.GetSetupAsync();

            return new DtoSetup
            {
                AdressartenLookup = adresseSetup.Lookups.Adressarten,
                KontaktartenLookup = adresseSetup.Lookups.Kontaktarten,
                KontaktartTypLookup = adresseSetup.Lookups.KontaktartTypen,
                SperrvermerkLookup = adresseSetup.Lookups.Sperrvermerk,
                AktivitaetVorgangsartLookup = aktivitaetenSetup.Lookups.AktivitaetVorgangsart,
                AktivitaetStatusLookup = _aktivitaetenStatusService.GetAktivitaetStatusLookup().AsSetupLookup(),
                AnlagenartLookup = GetAnlagenartLookup.AsSetupLookup()
            };
        }

        /// <summary>
        /// Returns one entry per matching address. When no address matches, the key list is empty,
        /// so every later Contains filter matches nothing and the result is empty.
        /// </summary>
        public async Task<IEnumerable<DtoAnruferInformationen>> LoadAnruferInformationAsync(string telefonnummer)
        {
            _logger.LogTrace("{Method} ({telefonnummer})", nameof(LoadAnruferInformationAsync), telefonnummer);

            // The candidate forms are later compared against the stored normalized contact numbers
            // with Contains, so only exact matches on one of these forms find an address.
            var potentielleTelefonnummern = _telefonnummerService.GetPotentielleTelefonummerMatches(telefonnummer);

            var adressen = await LoadAdressenAsync(potentielleTelefonnummern);

            // The outcome of checking the KWPINTERN general setting against 1 only selects which
            // age and status filter LoadAktivitaetenAsync applies.
            var alvedorIntern = (await _grunddatenService.LoadAllgemeinAsync(new[] { "KWPINTERN" })).FirstOrDefault().IsGrdInhaltSetAsync(1);

            var adresskuerzel = adressen.Select(a => a.AdrNrGes).ToList();

            // The loads are awaited one after another, so queries on the shared context never
            // overlap.
            var aktivitaeten = await LoadAktivitaetenAsync(adresskuerzel, alvedorIntern);

            var auftraege = await LoadAuftraegeAsync(adresskuerzel);

            var zahlungsmoral = await LoadZahlungsmoralAsync(adresskuerzel);

            var termine = await LoadTermineAsync(adresskuerzel);

            // The Select is deferred, so each enumeration of the result rebuilds the DTOs from the
            // lists loaded above.
            return adressen.Select(adresse => new DtoAnruferInformationen
            {
                Adresse = adresse,
                Aktivitaeten = aktivitaeten.SelectMany(group => group)
                    .Where(a => a.AdrNrGes == adresse.AdrNrGes ||
                                (a.Vorgang == AktivitaetVorgangsart.Adresse && a.VorgangsNr == adresse.AdrNrGes))
                    .ToList(),
                OffeneAuftraege = auftraege
                    .Where(a => a.Projektadresse?.AdrNrGes == adresse.AdrNrGes ||
                                a.Rechnungsadresse?.AdrNrGes == adresse.AdrNrGes)
                    .ToList(),
                Zahlungsmoral = zahlungsmoral.FirstOrDefault(z => z.Key == adresse.AdrNrGes).Value,
                OffeneTermine = termine
                    .Where(t => t.AdrNrGes == adresse.AdrNrGes)
                    .OrderBy(t => t.TerminVon)
                    .ToList()
            });
        }

        /// <summary>
        /// A new dictionary is built on every access, so callers cannot change a shared instance.
        /// </summary>
        private IDictionary<Anlagenart, string> GetAnlagenartLookup =>
            new Dictionary<Anlagenart, string>
            {
                {Anlagenart.Undefiniert, "undefiniert" },
                {Anlagenart.Rahmenanlage, "Rahmenanlage" },
                {Anlagenart.Gruppenanlage, "Gruppenanlage" },
                {Anlagenart.Wartungsanlage, "Wartungsanlage" }
            };

        /// <summary>
        /// An address matches when at least one of its contacts has a TelNrN in the candidate list.
        /// </summary>
        private async Task<List<DtoAdresseKomplett>> LoadAdressenAsync(IEnumerable<string> telefonnummer)
        {

            _logger.LogTrace("{Method} ({telefonnummer})", nameof(LoadAdressenAsync), telefonnummer);

            var mapper = _mapperConfigurationFactory.Create(cfg => cfg.MapAdresseKomplett());
            IQueryable<AdrAdressen> query = _ctx.AdrAdressen.Where(a => a.Kontakte.Any(k => telefonnummer.Contains(k.TelNrN)));

            // A null result means no restriction. Otherwise each expression is folded in as its
            // own Where, so an address must pass all of them: with restrictions r1 and r2 the
            // query becomes query.Where(r1).Where(r2).
            var beschraenkung = await _rechtService.ErzeugeBeschraenkterAdresszugriffAsync();
            if (beschraenkung is not null)
                query = beschraenkung.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));

            // ProjectTo translates the mapping into the SQL select, so only the mapped columns are
            // read.
            return await query.ProjectTo<DtoAdresseKomplett>(mapper).ToListAsync();
        }

        private async Task<List<IGrouping<string, DtoAktivitaetSearchResult>>> LoadAktivitaetenAsync(List<string> adresskuerzel, bool alvedorIntern)
        {
            _logger.LogTrace("{Method} ({adresskuerzel}, {alvedorIntern})", nameof(LoadAktivitaetenAsync), adresskuerzel, alvedorIntern);

            // The right for other users' activities is handed, with the login abbreviation, to the
            // extension that filters the base query by it.
            var recht = await _rechtService.LoadRechtByIdAsync(Recht.AktivitaetenverwaltungAndereBenutzer);

            var rechtLevels = await _aktivitaetenRechtService.LoadAllAktivitaetenArtRechteAsync();

            var mapper = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<Model.Entities.Aktivitaetenmanagement.WflowAktivitaeten, DtoAktivitaetSearchResult>();
                // The loaded right levels are built into the type mapping, so each projected
                // activity type carries the level for the current user.
                cfg.CreateMap<Model.Entities.Aktivitaetenmanagement.WflowArten, DtoArtBase>().MapAktivitaetArtRecht(rechtLevels);
                cfg.CreateMap<Model.Entities.Termindaten.MontStrgTermine, DtoTerminBase>();
            });

            var query = _ctx.WflowAktivitaeten.WhereRechtAufNichtEigeneAktivtaeten(recht, _benutzerContext.Anmeldekuerzel);

            // An activity belongs to a caller either through its own address key or because its
            // Vorgang is Adresse and its VorgangsNr holds that key.
            query = query
                .Where(a =>
                (
                    adresskuerzel.Contains(a.AdrNrGes) ||
                        (a.Vorgang == AktivitaetVorgangsart.Adresse && adresskuerzel.Contains(a.VorgangsNr))
                ));

            // Activities recorded after midnight thirty days ago are always kept. Older ones are
            // kept only if still open. With the internal flag, older open ones whose ArtId is 21
            // are dropped as well. For example, an open activity recorded 40 days ago with ArtId
            // 21 is kept without the flag and dropped with it.
            if (!alvedorIntern)
                query = query
                    .Where(a =>
                    (
                        a.DatumErfasst > DateTime.Today.AddDays(-30) || a.Status != AktivitaetStatus.Abgeschlossen
                    ));
            else
                query = query
                    .Where(a =>
                    (
                        a.DatumErfasst > DateTime.Today.AddDays(-30) || (a.Status != AktivitaetStatus.Abgeschlossen && a.ArtId != 21)
                    ));



            // Grouping by AdrNrGes happens in memory after the list is loaded.
            return await query
                                .ProjectTo<DtoAktivitaetSearchResult>(mapper)
                                .ToListAsync()
                                .ContinueWith(r => r.Result.GroupBy(a => a.AdrNrGes).ToList());
        }

        /// <summary>
        /// Open orders come from two sources, projects and Regie orders, both projected into the
        /// same DTO type and concatenated.
        /// </summary>
        private async Task<List<DtoOffenerAuftraeg>> LoadAuftraegeAsync(List<string> adresskuerzel)
        {
            _logger.LogTrace("{Method} ({adresskuerzel})", nameof(LoadAuftraegeAsync), adresskuerzel);

            var mapper = _mapperConfigurationFactory.Create(cfg =>
            {
                MapOffenerAuftrag(cfg.CreateMap<Projekt, DtoOffenerAuftraeg>());
                MapOffenerAuftrag(cfg.CreateMap<Model.Entities.Regie.RegieBase, DtoOffenerAuftraeg>());
                // Registers the mapping for the nested project and invoice addresses of the DTO.
                cfg.MapAdresse<DtoAdresse>(false);
            });

            var queryProjekt = _ctx.Projekt.AsQueryable();

            // Projects receive one general restriction, then every project address restriction is
            // chained as another Where.
            var beschraenkungProjekt = await _rechtService.ErzeugeBeschraenkterProjektzugriffAsync();
            if (beschraenkungProjekt is not null)
                queryProjekt = queryProjekt.Where(beschraenkungProjekt);

            var beschraenkungProjektAdr = await _rechtService.ErzeugeBeschraenkterProjektAdresszugriffAsync();
            if (beschraenkungProjektAdr is not null)
                queryProjekt = beschraenkungProjektAdr.Aggregate(queryProjekt, (current, beschraenkung) => current.Where(beschraenkung));

            // A project qualifies if any of its four address roles holds one of the caller's keys.
            // The status filter relies on the enum order: only statuses up to and including
            // InUeberwachung count as open.
            var auftraegeProjekt = await queryProjekt.Where(p => adresskuerzel.Contains(p.RechAdr) ||
                        adresskuerzel.Contains(p.ProjAdr) ||
                        adresskuerzel.Contains(p.BauHrAdr) ||
                        adresskuerzel.Contains(p.ArchAdr))
                .Where(p => p.AuftragStatus <= ProjektHauptstatus.InUeberwachung)
                .ProjectTo<DtoOffenerAuftraeg>(mapper)
                .ToListAsync();

            // Regie orders receive only the address restrictions, and any status other than
            // Abgeschlossen counts as open.
            var queryRegie = _ctx.Set<Model.Entities.Regie.RegieBase>().AsQueryable();

            var beschraenkungRegieAdr = await _rechtService.ErzeugeBeschraenkterRegieAdresszugriffAsync<Model.Entities.Regie.RegieBase>();
            if (beschraenkungRegieAdr is not null)
                queryRegie = beschraenkungRegieAdr.Aggregate(queryRegie, (current, beschraenkung) => current.Where(beschraenkung));

            var auftraegeRegie = await queryRegie.Where(r => adresskuerzel.Contains(r.RechAdr) ||
                        adresskuerzel.Contains(r.ProjAdr) ||
                        adresskuerzel.Contains(r.BauHrAdr) ||
                        adresskuerzel.Contains(r.ArchAdr))
                .Where(regie => regie.AuftragStatus != RegieHauptStatus.Abgeschlossen)
                .ProjectTo<DtoOffenerAuftraeg>(mapper)
                .ToListAsync();

            // Projects come first, followed by Regie orders, with no removal of duplicates.
            return [.. auftraegeProjekt, .. auftraegeRegie];
        }

        /// <summary>
        /// The IAuftrag constraint lets one member mapping serve both the project and the Regie
        /// entity. A null ProjAnlage becomes the default of its underlying type.
        /// </summary>
        private void MapOffenerAuftrag<T>(IMappingExpression<T, DtoOffenerAuftraeg> map) where T : IAuftrag
        {
            _logger.LogTrace("{Method} ({map})", nameof(MapOffenerAuftrag), map);

            map.ForMember(r => r.Auftragsnummer, opt => opt.MapFrom(p => p.ProjNr))
                    .ForMember(r => r.Betreff, opt => opt.MapFrom(p => p.ProjBezeichnung))
                    .ForMember(r => r.Auftraggeber, opt => opt.MapFrom(p => p.Auftraggeber))
                    .ForMember(r => r.ExterneAuftragsnummer, opt => opt.MapFrom(p => p.ExterneAuftragsnr))
                    .ForMember(r => r.Projektadresse, opt => opt.MapFrom(p => p.ProjektAdresse))
                    .ForMember(r => r.Rechnungsadresse, opt => opt.MapFrom(p => p.RechnungsAdresse))
                    .ForMember(r => r.Auftraganlage, opt => opt.MapFrom(p => p.ProjAnlage.GetValueOrDefault()));
        }

        private async Task<Dictionary<string, DtoZahlungsmoral>> LoadZahlungsmoralAsync(List<string> adresskuerzel)
        {
            _logger.LogTrace("{Method} ({adresskuerzel})", nameof(LoadZahlungsmoralAsync), adresskuerzel);

            // Only invoices that are unpaid or partly paid and addressed to one of the caller's
            // keys are counted.
            var queryBasis = _ctx.Rechnung.Where(r => adresskuerzel.Contains(r.AdrKuerz)).Where(r => r.ZahlungStatus == ZahlungStatus.NichtBezahlt || r.ZahlungStatus == ZahlungStatus.Teilbezahlt);

            var queryRechnung = queryBasis;

            var beschraenkung = await _rechtService.ErzeugeBeschraenkterRechnungAdresszugriffAsync();
            if (beschraenkung is not null)
                queryRechnung = beschraenkung.Aggregate(queryRechnung, (current, beschraenkung) => current.Where(beschraenkung));

            // Grouping, counting and summing are done by the database per AdrKuerz. For example,
            // two open invoices of 100 and 50.5 give a count of 2 and a total of 150.5. Addresses
            // without open invoices get no dictionary entry.
            return await queryRechnung.GroupBy(r => r.AdrKuerz).Select(g => new
            {
                AdrNrGes = g.Key,
                AnzahlOffeneRechnungen = g.Count(),
                GesamtbetragOffeneRechnungen = g.Sum(r => r.Bruttowert)
            }).ToListAsync().ContinueWith(r => r.Result.ToDictionary(r => r.AdrNrGes, r => new DtoZahlungsmoral
            {
                AnzahlOffeneRechnungen = r.AnzahlOffeneRechnungen,
                GesamtbetragOffenerRechnungen = (decimal?)r.GesamtbetragOffeneRechnungen
            }));
        }

        /// <summary>
        /// Keeps appointments that are not closed and start between midnight today and midnight one
        /// year later, both inclusive. An appointment at 08:00 today is included; one that started
        /// yesterday is not.
        /// </summary>
        private async Task<IEnumerable<DtoTerminInfo>> LoadTermineAsync(List<string> adresskuerzel)
        {
            _logger.LogTrace("{Method} ({adresskuerzel})", nameof(LoadTermineAsync), adresskuerzel);

            var mapper = _mapperConfigurationFactory.Create(cfg =>
            {
                // AdrNrGes is filled from AdresseKuerzel so the caller can match appointments to
                // addresses by the same key as the other lists.
                cfg.CreateMap<Model.Entities.Termindaten.MontStrgTermine, DtoTerminInfo>()
                    .ForMember(t => t.AdrNrGes, opt => opt.MapFrom(t => t.AdresseKuerzel))
                    .ForMember(t => t.TerminId, opt => opt.MapFrom(t => t.TerminId))
                    .ForMember(t => t.TerminVon, opt => opt.MapFrom(t => t.TerminVon))
                    .ForMember(t => t.TerminBis, opt => opt.MapFrom(t => t.TerminBis))
                    .ForMember(t => t.Betreff, opt => opt.MapFrom(t => t.Kurzbezeichnung));
            });

            var query = _ctx.MontStrgTermine.Where(t => adresskuerzel.Contains(t.AdresseKuerzel));
            return await query
                .Where(t => t.Status != TerminStatus.Abgeschlossen)
                .Where(t => t.TerminVon >= DateTime.Today.Date)
                .Where(t => t.TerminVon <= DateTime.Today.AddYears(1))
                .ProjectTo<DtoTerminInfo>(mapper)
                .ToListAsync();
        }
    }
}
