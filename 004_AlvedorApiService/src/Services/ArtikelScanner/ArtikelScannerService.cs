/*
 * Serves an article scanner client with setup data, operation and stock lookups, and bookings
 * written as XML records. Reads return the main storage locations and the stored current location,
 * resolve an operation number, and list an article's stock per storage location. Each booking
 * method first checks a permission, then binds the day's bookings to one GUID, resolves storage
 * names and builds one Buchungen item per scanned line. The three booking paths share
 * EnsureGuidAsync, LoadLagernameAsync and SaveBuchungenAsync. SaveBuchungenAsync serializes the
 * batch to UTF-8 XML and stores it as a single BuchungsAutomatXml row.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Hauptlager;
using Alvedor.Api.Model.Values.Buchungsautomat;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.ArtikelScanner;
using Alvedor.Api.Service.Dto.ArtikelScanner.Buchungen;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.ArtikelScanner.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Alvedor.Api.Service.Services.ArtikelScanner
{
    internal class ArtikelScannerService : IArtikelScannerService
    {
        #region constants

        /// <summary>
        /// Written as the processing status of every BuchungsAutomatXml row that SaveBuchungenAsync
        /// creates.
        /// </summary>
        private const int VerarbeitungStatus = 0;        
        
        #endregion

        #region fields

        private readonly ILogger<ArtikelScannerService> _logger;
        private readonly IAlvedorContext _ctx;
        private readonly IArtikelScannerEinstellungService _artikelScannerEinstellungService;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        private readonly IStringWriterWithEncodingFactory _stringWriterWithEncodingFactory;
        private readonly IBenutzerContext _benutzerContext;
        private readonly IRechtService _rechtService;
        private readonly IArtikelScannerWartungService _artikelScannerWartungService;        

        #endregion fields

        #region constructors

        public ArtikelScannerService(ILogger<ArtikelScannerService> logger, IAlvedorContext ctx, IArtikelScannerEinstellungService artikelScannerEinstellungService, IMapperConfigurationFactory mapperConfigurationFactory, IStringWriterWithEncodingFactory stringWriterWithEncodingFactory, IBenutzerContext benutzerContext, IRechtService rechtService, IArtikelScannerWartungService artikelScannerWartungService)
        {
            _logger = logger;
            _ctx = ctx;
            _artikelScannerEinstellungService = artikelScannerEinstellungService;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _stringWriterWithEncodingFactory = stringWriterWithEncodingFactory;
            _benutzerContext = benutzerContext;
            _rechtService = rechtService;
            _artikelScannerWartungService = artikelScannerWartungService;
        }
        #endregion constructors

        #region IArtikelScannerService implementation
        /// <summary>
        /// AktuellesLager stays null when the settings service returns no current storage.
        /// </summary>
        public async Task<DtoArtikelScannerSetup> GetSetupAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(GetSetupAsync));

            var laeger = await LoadHauptlaegerAsync();
            var aktuellesLager = await _artikelScannerEinstellungService.LoadAktuellesLagerAsync();

            return new DtoArtikelScannerSetup() { Laeger = laeger, AktuellesLager = aktuellesLager?.Value };
        }

        /// <summary>
        /// Tables are tried in a fixed order: Projekt, then Regie, then the maintenance service,
        /// and the first match wins. A number found in both Projekt and Regie therefore returns the
        /// Projekt data. If nothing matches, an AlvedorDataException is thrown instead of returning
        /// null.
        /// </summary>
        public async Task<DtoArtikelScannerVorgang> LoadVorgangAsync(string vorgangNr)
        {
            _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadVorgangAsync), vorgangNr);

            var dtoVorgang = await _ctx.Projekt.Where(p => p.ProjNr == vorgangNr).Select(p => new DtoArtikelScannerVorgang { VorgangNr = p.ProjNr, Betreff = p.ProjBezeichnung, AdrNrGes = p.ProjAdr }).FirstOrDefaultAsync();
            if (dtoVorgang is not null)
            {
                return dtoVorgang;
            }

            dtoVorgang = await _ctx.Regie.Where(r => r.ProjNr == vorgangNr).Select(r => new DtoArtikelScannerVorgang { VorgangNr = r.ProjNr, Betreff = r.ProjBezeichnung, AdrNrGes = r.ProjAdr }).FirstOrDefaultAsync();
            if (dtoVorgang is not null)
            {
                return dtoVorgang;
            }

            dtoVorgang = await _artikelScannerWartungService.LoadWartungVorgangAsync(vorgangNr);
            if (dtoVorgang is not null)
            {
                return dtoVorgang;
            }

            throw new AlvedorDataException($"Fuer die Vorgangsnummer \"{vorgangNr}\" wurde kein Vorgang gefunden.");
        }

        /// <summary>
        /// With lagerId null, stock from every storage location is returned. Otherwise only
        /// locations under that main storage are kept.
        /// </summary>
        public async Task<DtoLagerartikelInfo> LoadLagerartikelInfoAsync(string lagerNr, int? lagerId = null)
        {
            _logger.LogTrace("{Method} ({lagerNr}, {lagerId})", nameof(LoadLagerartikelInfoAsync), lagerNr, lagerId);

            // The mapping is built on each call and used by ProjectTo, so it becomes part of the
            // database query. Each quantification becomes one Menge carrying the full path of its
            // location.
            var cfg = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<HptlLagerArtikelQualifikation, DtoLagerartikelInfo>()
                    .ForMember(d => d.LagerNr, opt => opt.MapFrom(l => l.LagerNr))
                    .ForMember(d => d.Kurztext1, opt => opt.MapFrom(l => l.Kurztext1))
                    .ForMember(d => d.Kurztext2, opt => opt.MapFrom(l => l.Kurztext2))
                    .ForMember(d => d.Einheit, opt => opt.MapFrom(l => l.Einheit))
                    .ForMember(d => d.Mengen, opt => opt.MapFrom(l => l.ArtikelQuantifikationen));
                cfg.CreateMap<HptlLagerArtikelQuantifikation, DtoLagerartikelMenge>()
                    .ForMember(d => d.Lagerort, opt => opt.MapFrom(l => l.Lagerort.PfadKomplett))
                    .ForMember(d => d.Bestand, opt => opt.MapFrom(l => l.LagerBestand));
            });

            var info = await _ctx.HptlLagerArtikelQualifikation.Where(q => q.LagerNr == lagerNr).ProjectTo<DtoLagerartikelInfo>(cfg).FirstOrDefaultAsync();
            // An unknown article number ends the call with an exception rather than a null result.
            var dtoLagerartikelInfo = info ?? throw new AlvedorDataException($"Fuer die Lagernummer \"{lagerNr}\" wurde kein Lagerartikel gefunden.");

            if (lagerId is not null)
            {
                // If the id is unknown, LoadLagernameAsync returns the id as text, so the filter
                // then looks for that text as the path segment.
                var hauptlagerBezeichnung = await LoadLagernameAsync(lagerId.Value);
                // Runs in memory after the query. Example: main storage name "Zentrale" keeps
                // "\Zentrale\Regal A". The trailing backslash drops "\Zentralelager\Regal B",
                // which merely shares the prefix.
                dtoLagerartikelInfo.Mengen = dtoLagerartikelInfo.Mengen.Where(b => b.Lagerort.StartsWith(@$"\{hauptlagerBezeichnung}\"));
            }

            return dtoLagerartikelInfo;
        }

        /// <summary>
        /// Books stock from a storage location onto an operation, with one item per entry in
        /// Lagerbuchungen.
        /// </summary>
        public async Task SaveLagerVorgangBuchungAsync(DtoLagerVorgangBuchung buchung)
        {
            _logger.LogTrace("{Method} ({buchung})", nameof(SaveLagerVorgangBuchungAsync), buchung);

            // The permission is checked before the GUID check, so a caller without rights never
            // stores a GUID.
            await _rechtService.EnsureZugriffAsync(Recht.HauptlagerArtikelScanner, RechtLevel.Bearbeiten);

            await EnsureGuidAsync(buchung.Guid);

            var lagername = await LoadLagernameAsync(buchung.LagerId);

            var buchungen = new Buchungen
            {
                Items = (from a in buchung.Lagerbuchungen
                         select new BuchungHauptlagerAufVorgangType
                         {
                             // The item is sent with an empty BelegNr; the article number goes in
                             // BuchungsNr.
                             BelegNr = string.Empty,
                             BenutzerKuerzel = _benutzerContext.Anmeldekuerzel,
                             Buchungsmenge = a.Menge,
                             BuchungsNr = a.LagerNr,
                             VorgangsNr = buchung.VorgangNr,
                             Lager = lagername
                         }).ToArray()
            };

            await SaveBuchungenAsync(buchungen);
        }

        /// <summary>
        /// Transfers between two storage locations. Both names are resolved independently, and
        /// unknown ids fall back to their number as text.
        /// </summary>
        public async Task SaveLagerLagerBuchungAsync(DtoLagerLagerBuchung buchung)
        {
            _logger.LogTrace("{Method} ({buchung})", nameof(SaveLagerLagerBuchungAsync), buchung);

            // Requires the same right as the operation booking.
            await _rechtService.EnsureZugriffAsync(Recht.HauptlagerArtikelScanner, RechtLevel.Bearbeiten);
            await EnsureGuidAsync(buchung.Guid);

            var quellLager = await LoadLagernameAsync(buchung.QuellLagerId);
            var zielLager = await LoadLagernameAsync(buchung.ZielLagerId);

            var buchungen = new Buchungen
            {
                Items = (from a in buchung.Lagerbuchungen
                         select new UmBuchungHauptlagerNebenlagerType
                         {
                             VonLager = quellLager,
                             AufLager = zielLager,
                             BenutzerKuerzel = _benutzerContext.Anmeldekuerzel,
                             Buchungsmenge = a.Menge,
                             BuchungsNr = a.LagerNr
                         }).ToArray()
            };

            await SaveBuchungenAsync(buchungen);
        }

        /// <summary>
        /// Inventory bookings require HauptlagerInventurScanner rather than the article scanner
        /// right used by the other two booking methods.
        /// </summary>
        public async Task SaveInventurBuchungAsync(DtoInventurBuchung buchung)
        {
            _logger.LogTrace("{Method} ({buchung})", nameof(SaveInventurBuchungAsync), buchung);

            await _rechtService.EnsureZugriffAsync(Recht.HauptlagerInventurScanner, RechtLevel.Bearbeiten);
            await EnsureGuidAsync(buchung.Guid);

            var lager = await LoadLagernameAsync(buchung.LagerId);
            // Each line reports its quantity for the single storage location named by LagerId.
            var buchungen = new Buchungen
            {
                Items = (from a in buchung.Lagerbuchungen
                         select new InventurType
                         {
                             Lager = lager,
                             BenutzerKuerzel = _benutzerContext.Anmeldekuerzel,
                             Buchungsmenge = a.Menge,
                             BuchungsNr = a.LagerNr
                         }).ToArray()
            };

            await SaveBuchungenAsync(buchungen);
        }

        #endregion IArtikelScannerService implementation
        #region helpers

        /// <summary>
        /// Only locations with Besitzer equal to -1 are offered. Each item carries the location id
        /// as its value and Lagername as its text.
        /// </summary>
        private Task<List<DtoOptionItem<int>>> LoadHauptlaegerAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadHauptlaegerAsync));

            return _ctx.HptlLagerorte.Where(l => l.Besitzer == -1).Select(l => new DtoOptionItem<int>(l.Id, l.Lagername)).ToListAsync();
        }

        /// <summary>
        /// Binds all bookings of one calendar day to a single GUID. If no GUID is stored, or the
        /// stored one is from an earlier day, the given GUID is inserted and the call passes.
        /// Otherwise the GUID must match the stored one. Example: the first booking today with G1
        /// stores G1, a later booking with G1 passes, and one with G2 throws.
        /// </summary>
        private async Task EnsureGuidAsync(Guid guid)
        {
            _logger.LogTrace("{Method} ({guid})", nameof(EnsureGuidAsync), guid);

            var guidDatum = await _artikelScannerEinstellungService.LoadGuidAsync();
            // DateTime.Today is the server's local date, so the day switch follows server time.
            if (guidDatum is null || guidDatum.Value.GuidDatum != DateTime.Today)
            {
                await _artikelScannerEinstellungService.InsertGuidAsync(guid);
            }
            else
            {
                if (guidDatum.Value.Guid != guid)
                {
                    throw new AlvedorInvalidOperationException("Es wurde bereits mit einer anderen GUID gebucht.");
                }
            }
        }

        /// <summary>
        /// Never returns null: an unknown id yields its decimal text, e.g. 7 becomes "7", which
        /// then ends up in booking XML and path filters.
        /// </summary>
        private async Task<string> LoadLagernameAsync(int lagerId)
        {
            _logger.LogTrace("{Method} ({lagerId})", nameof(LoadLagernameAsync), lagerId);

            var lagername = await _ctx.HptlLagerorte.Where(l => l.Id == lagerId).Select(l => l.Lagername).FirstOrDefaultAsync();
            return lagername ?? lagerId.ToString();
        }


        /// <summary>
        /// The whole batch becomes one row and one SaveChangesAsync call, so a scan session's lines
        /// are stored together.
        /// </summary>
        private async Task SaveBuchungenAsync(Buchungen buchungen)
        {
            _logger.LogTrace("{Method} ({buchungen})", nameof(SaveBuchungenAsync), buchungen);

            var buchungenString = await SerializeBuchungenAsync(buchungen);
            // The row records the user's short name and Mandant from the current user context, and
            // local time as ErstelltAm.
            _ctx.BuchungsAutomatXml.Add(new BuchungsAutomatXml
            {
                ErstelltAm = DateTime.Now,
                ErstelltDurch = _benutzerContext.Anmeldekuerzel,
                Herkunft = BuchungsautomatHerkunft.ArtikelScanner,
                Xml = buchungenString,
                VerarbeitungStatus = VerarbeitungStatus,
                Mandant = _benutzerContext.Mandant
            });
            await _ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Produces the XML text stored in BuchungsAutomatXml.Xml.
        /// </summary>
        private async Task<string> SerializeBuchungenAsync(Buchungen buchungen)
        {
            _logger.LogTrace("{Method} ({buchungen})", nameof(SerializeBuchungenAsync), buchungen);

            var xmlSerializer = new XmlSerializer(typeof(Buchungen));
            // XmlSerializer writes the writer's Encoding into the XML declaration. A plain
            // StringWriter would report UTF-16, so the writer is requested from the factory with
            // UTF-8.
            await using var stringWriter = _stringWriterWithEncodingFactory.GetStringWriter(System.Text.Encoding.UTF8);
            xmlSerializer.Serialize(stringWriter, buchungen);
            // ToString is read before the await using disposes the writer at the end of the
            // method.
            return stringWriter.ToString();
        }

        #endregion helpers
    }
}
