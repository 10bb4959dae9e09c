/*
 * Serves the read side of a single Regie record and its positions: addresses, details, counts of
 * linked documents, paged position rows, and a check of which numbers exist. Each lookup of a
 * Regie record goes through GetDefaultQueryAsync, which filters by number and then appends every
 * restriction expression the rights service returns, so a record the user may not see looks the
 * same as a missing one. Position rows are projected in the database with AutoMapper maps built
 * from column definitions. Those definitions are created once per instance, cached in a field, and
 * also supply the sorting for a chosen column.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Position;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Values;

using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Details;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.TableMeta;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using System.Linq.Expressions;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige
{
    /// <summary>
    /// The only state kept between calls is the cached column definitions, so everything baked into
    /// them lives as long as the instance does.
    /// </summary>
    internal class VorgangAnzeigeRegieService : IVorgangAnzeigeRegieService
    {
        readonly ILogger<VorgangAnzeigeRegieService> _logger;
        readonly IAlvedorContext _ctx;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        private readonly IRechtService _rechtService;
        private readonly IAdresseService _adresseService;
        private readonly IVorgangAnzeigeHelperService _vorgangAnzeigeHelperService;
        private readonly IVorgangAnzeigeBestellungService _vorgangAnzeigeBestellungService;
        private readonly IVorgangAnzeigeAngebotService _vorgangAnzeigeAngebotService;
        private readonly IVorgangAnzeigeRechnungService _vorgangAnzeigeRechnungService;
        private readonly IVorgangAnzeigeMontageauftragService _vorgangAnzeigeMontageauftragService;
        private readonly IVorgangAnzeigeEingangsrechnungService _vorgangAnzeigeEingangsrechnungService;
        private readonly IVorgangAnzeigeKalkulationUebersichtService _vorgangAnzeigeKalkulationUebersichtService;


        public VorgangAnzeigeRegieService(
            ILogger<VorgangAnzeigeRegieService> logger,
            IAlvedorContext ctx,
            IMapperConfigurationFactory mapperConfigurationFactory,
            IRechtService rechtService,
            IAdresseService adresseService,
            IVorgangAnzeigeHelperService vorgangAnzeigeHelperService,
            IVorgangAnzeigeBestellungService vorgangAnzeigeBestellungService,
            IVorgangAnzeigeAngebotService vorgangAnzeigeAngebotService,
            IVorgangAnzeigeRechnungService vorgangAnzeigeRechnungService,
            IVorgangAnzeigeMontageauftragService vorgangAnzeigeMontageauftragService,
            IVorgangAnzeigeEingangsrechnungService vorgangAnzeigeEingangsrechnungService,
            IVorgangAnzeigeKalkulationUebersichtService vorgangAnzeigeKalkulationUebersichtService)
        {
            _logger = logger;
            _ctx = ctx;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _rechtService = rechtService;
            _adresseService = adresseService;
            _vorgangAnzeigeHelperService = vorgangAnzeigeHelperService;
            _vorgangAnzeigeBestellungService = vorgangAnzeigeBestellungService;
            _vorgangAnzeigeAngebotService = vorgangAnzeigeAngebotService;
            _vorgangAnzeigeRechnungService = vorgangAnzeigeRechnungService;
            _vorgangAnzeigeMontageauftragService = vorgangAnzeigeMontageauftragService;
            _vorgangAnzeigeEingangsrechnungService = vorgangAnzeigeEingangsrechnungService;
            _vorgangAnzeigeKalkulationUebersichtService = vorgangAnzeigeKalkulationUebersichtService;
        }

        /// <summary>
        /// Requires read access to addresses and throws AlvedorDataException when the Regie number
        /// is unknown or filtered out by the access restrictions.
        /// </summary>
        public async Task<IEnumerable<DtoAdresseDetailsRolle>> LoadAdressenAsync(string vorgangNr)
        {
            _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadAdressenAsync), vorgangNr);

            await _rechtService.EnsureZugriffAsync(Recht.Adressen, RechtLevel.Lesen);

            var regieAuftragAdressen = await (await GetDefaultQueryAsync([vorgangNr]))
                .Select(p => new { Projekt = p.BauHrAdr, Kommission = p.RechAdr, Rechnung = p.ProjAdr }).FirstOrDefaultAsync();

            if (regieAuftragAdressen == null)
            {
                throw new AlvedorDataException($"Es wurde keine Regieauftrag \"{vorgangNr}\" gefunden.");
            }

            List<string?> ids = new()
            {
                regieAuftragAdressen.Projekt,
                regieAuftragAdressen.Rechnung,
                regieAuftragAdressen.Kommission
            };

            // Null and empty ids are removed and duplicates merged, so the address service gets
            // each id once. For example, Projekt "A", Rechnung "A" and Kommission null leave only
            // ["A"].
            ids = ids.Where(a => !string.IsNullOrEmpty(a)).Distinct().ToList();

            // Returning early means the address service is never called with an empty id list.
            if (!ids.Any()) return Array.Empty<DtoAdresseDetailsRolle>();

            List<DtoAdresseDetails> adressenDetails = (await _adresseService.LoadAdressenDetailsAsync(ids)).ToList();

            // Roles come back in the order Projekt, Rechnung, Kommission, and an entry is dropped
            // when the helper returns null for it. The same address can appear under two roles
            // because each role looks up its own id in the shared details list.
            var result = new List<DtoAdresseDetailsRolle>
            {
                _vorgangAnzeigeHelperService.GetAdresse(adressenDetails, regieAuftragAdressen.Projekt, "Projekt"),
                _vorgangAnzeigeHelperService.GetAdresse(adressenDetails, regieAuftragAdressen.Rechnung, "Rechnung"),
                _vorgangAnzeigeHelperService.GetAdresse(adressenDetails, regieAuftragAdressen.Kommission, "Kommission")
            }.Where(a => a != null).Select(a => a);

            return result;
        }

        #region Validierung

        /// <summary>
        /// Returns the numbers from the input that match a visible Regie record. A user without at
        /// least read level on Regie gets an empty result instead of an exception. The result
        /// follows the database rows, not the input order.
        /// </summary>
        public async Task<IEnumerable<string>> ValidateAsync(IEnumerable<string> regieNummern)
        {
            _logger.LogTrace("{Method} ({regieNummern})", nameof(ValidateAsync), regieNummern);

            DtoRecht rechtZugriff = await _rechtService.LoadRechtByIdAsync(Recht.Regie);
            if (rechtZugriff.Level < RechtLevel.Lesen)
            {
                return Array.Empty<string>();
            }

            IQueryable<string> query = (await GetDefaultQueryAsync(regieNummern))
                .Select(r => r.ProjNr);

            List<string> result = await query.ToListAsync();

            return result;
        }

        #endregion

        #region TableMetas

        /// <summary>
        /// Lists the eight position columns in their natural order. The ColumnId values 1 to 8
        /// correspond to the ids used in GetPositionColumnDefinitions.
        /// </summary>
        public DtoTableMeta GetDefaultTableMeta()
        {
            _logger.LogTrace("{Method} ()", nameof(GetDefaultTableMeta));

            return new DtoTableMeta
            {
                Columns =
                [
                    new DtoColumnMeta { ColumnId = 1, Order = 1 },
                    new DtoColumnMeta { ColumnId = 2, Order = 2 },
                    new DtoColumnMeta { ColumnId = 3, Order = 3 },
                    new DtoColumnMeta { ColumnId = 4, Order = 4 },
                    new DtoColumnMeta { ColumnId = 5, Order = 5 },
                    new DtoColumnMeta { ColumnId = 6, Order = 6 },
                    new DtoColumnMeta { ColumnId = 7, Order = 7 },
                    new DtoColumnMeta { ColumnId = 8, Order = 8 }
                ]
            };
        }

        #endregion

        #region ColumnDefinitionsContainer

        /// <summary>
        /// Stays null until PositionColumnDefinitionsContainer is first read, then holds the built
        /// definitions for the rest of this instance's life.
        /// </summary>
        private DtoColumnDefinitionsContainerRegie? _columnDefinitions;

        /// <summary>
        /// On first access this blocks synchronously on the async builder. Later reads return the
        /// cached container without checking rights again.
        /// </summary>
        public DtoColumnDefinitionsContainerBase PositionColumnDefinitionsContainer
        {
            get
            {
                _logger.LogTrace("{Method}", nameof(PositionColumnDefinitionsContainer));
                return _columnDefinitions ??= GetPositionColumnDefinitions().GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Each definition pairs a value expression on RegiePos with a destination member on
        /// DtoVorgangPositionRegie. Because the values are expressions, they can be translated by
        /// the query provider during ProjectTo and used for sorting.
        /// </summary>
        private async Task<DtoColumnDefinitionsContainerRegie> GetPositionColumnDefinitions()
        {
            _logger.LogTrace("{Method} ()", nameof(GetPositionColumnDefinitions));
            // The purchase-price permission is read once, and the resulting bool is captured in
            // the column 5 and 6 expressions. Without read access both columns stay null. With
            // access, only "P" and "Z" rows carry prices, and Gesamtpreis is also null when
            // PosSaSZ is "U".
            var preiseAnzeigen = (await _rechtService.LoadRechtByIdAsync(Recht.PreiseEinkauf)).Level >= RechtLevel.Lesen;
            // Rows with PosSaKZ "T" or "B" have no quantity or unit, and "Z" rows use PosAufmMenge
            // and PosArtNr instead of PosMenge and PosEinh. The text is PosText1 for "T",
            // PosLText255 for "B" and "Z", and otherwise PosText1 followed by PosText2 on a new
            // line when PosText2 is present. Arbeitszeit is shown only for "P" rows with a
            // non-zero time; PosAZt 2 and PosAztEh "h" give "2 h". Column 8 tests PosSaSZ first,
            // refines "A" by PosZsKZ, and yields null for unlisted codes.
            return new DtoColumnDefinitionsContainerRegie
            {
                Definitions =
                [
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionRegie, string?>
                {
                    // Joins title, number and sub-number with dots and skips empty parts. PosTitel
                    // "2", PosNr "10" and an empty PosUNr give "2.10", while PosUNr "3" gives
                    // "2.10.3".
                    ColumnId = 1,
                    Name = "#",
                    Entity = nameof(DtoVorgangPositionRegie.PositionNummer),
                    DestinationExpression = d => d.PositionNummer,
                    ValueExpression = p => (!string.IsNullOrEmpty(p.PosTitel) ? p.PosTitel + "." : "") + p.PosNr + (!string.IsNullOrEmpty(p.PosUNr) ? "." + p.PosUNr : "")
                },
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionRegie, double?>
                {
                    ColumnId = 2,
                    Name = "Menge",
                    Entity = nameof(DtoVorgangPositionRegie.Menge),
                    DestinationExpression = p => p.Menge,
                    ValueExpression = p => p.PosSaKZ == "T" || p.PosSaKZ == "B" ? null : p.PosSaKZ == "Z" ? p.PosAufmMenge : p.PosMenge
                },
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionRegie, string?>
                {
                    ColumnId = 3,
                    Name = "Einheit",
                    Entity = nameof(DtoVorgangPositionRegie.Einheit),
                    DestinationExpression = d => d.Einheit,
                    ValueExpression = p => p.PosSaKZ == "T" || p.PosSaKZ == "B" ? null : p.PosSaKZ == "Z" ? p.PosArtNr : p.PosEinh
                },
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionRegie, string?>
                {
                    ColumnId = 4,
                    Name = "Titel-/Positionstext",
                    Entity = nameof(DtoVorgangPositionRegie.Text),
                    DestinationExpression = (d => d.Text),
                    ValueExpression = p => p.PosSaKZ == "T" ? p.PosText1 : p.PosSaKZ == "B" || p.PosSaKZ == "Z" ? p.PosLText255 : p.PosText1 + (String.IsNullOrEmpty(p.PosText2) ? string.Empty : "\r\n" + p.PosText2)
                },
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionRegie, double?>
                {
                    ColumnId = 5,
                    Name = "Einzelpreis",
                    Entity = nameof(DtoVorgangPositionRegie.Einzelpreis),
                    DestinationExpression = d => d.Einzelpreis,
                    ValueExpression = p => !preiseAnzeigen ? null : (p.PosSaKZ == "P" || p.PosSaKZ == "Z") ? p.PosEP : null
                },
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionRegie, double?>
                {
                    ColumnId = 6,
                    Name = "Gesamtpreis",
                    DestinationExpression = d => d.Gesamtpreis,
                    Entity = nameof(DtoVorgangPositionRegie.Gesamtpreis),
                    ValueExpression = p => !preiseAnzeigen ? null : (p.PosSaKZ == "P" || p.PosSaKZ == "Z") && p.PosSaSZ != "U" ? p.PosGP : null
                },
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionRegie, string?>
                {
                    ColumnId = 7,
                    Name = "Arbeitszeit",
                    Entity = nameof(DtoVorgangPositionRegie.Arbeitszeit),
                    DestinationExpression = d => d.Arbeitszeit,
                    ValueExpression = p => (p.PosSaKZ != "P" ? null : p.PosAZt == 0 || p.PosAZt == null ? null : p.PosAZt + " " + p.PosAztEh)
                },
                new DtoColumnDefinitionPosition<RegiePos, DtoVorgangPositionRegie, PosPositionKennzeichen?>
                {
                    ColumnId = 8,
                    Name = "Positionskennzeichen",
                    Entity = nameof(DtoVorgangPositionRegie.PositionKennzeichen),
                    DestinationExpression = d => d.PositionKennzeichen,
                    ValueExpression = p =>
                        p.PosSaSZ == "A"
                            ? p.PosZsKZ == "G"
                            ? PosPositionKennzeichen.Ganztag
                            : p.PosZsKZ == "B"
                            ? PosPositionKennzeichen.Halbtag
                            : p.PosZsKZ == "K"
                            ? PosPositionKennzeichen.Konjunktion
                            : PosPositionKennzeichen.Lohn
                            : p.PosSaSZ == "N"
                            ? PosPositionKennzeichen.Material
                            : p.PosSaSZ == "U"
                            ? PosPositionKennzeichen.Urlaub
                            : p.PosSaSZ == "D"
                            ? PosPositionKennzeichen.Deputat
                            : p.PosSaSZ == "E"
                            ? PosPositionKennzeichen.Eigenleistung
                            : null
                }
                ]
            };
        }

        #endregion

        /// <summary>
        /// Each count is awaited before the next one starts, so the six queries run one after
        /// another. This method performs no rights check of its own.
        /// </summary>
        public async Task<DtoVorgangAnzahlen> LoadAnzahlenAsync(string vorgangNr)
        {
            _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadAnzahlenAsync), vorgangNr);

            var anzahlen = new DtoVorgangAnzahlen
            {
                Bestellungen = await _vorgangAnzeigeBestellungService.LoadAnzahlAsync(ErgebnisArt.Regie, vorgangNr),
                Angebote = await _vorgangAnzeigeAngebotService.LoadAnzahlAsync(ErgebnisArt.Regie, vorgangNr),
                Rechnungen = await _vorgangAnzeigeRechnungService.LoadAnzahlAsync(ErgebnisArt.Regie, vorgangNr),
                Montageauftraege = await _vorgangAnzeigeMontageauftragService.LoadAnzahlAsync(ErgebnisArt.Regie, vorgangNr),
                Eingangsrechnungen = await _vorgangAnzeigeEingangsrechnungService.LoadAnzahlAsync(ErgebnisArt.Regie, vorgangNr),
                Positionen = await LoadPositionenAnzahlAsync(vorgangNr)
            };
            return anzahlen;
        }

        /// <summary>
        /// Requires read level on RegieAlle, a different right from the Regie right checked by the
        /// position and validation methods. The mapping configuration is created anew on every
        /// call.
        /// </summary>
        public async Task<DtoDetailsBase?> LoadDetailsAsync(string vorgangNr)
        {
            _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadDetailsAsync), vorgangNr);

            await _rechtService.EnsureZugriffAsync(Recht.RegieAlle, RechtLevel.Lesen);

            var mapper = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapAbteilung();
                cfg.MapKategorie();

                cfg.CreateMap<Regie, DtoDetailsRegie>()
                    .ForMember(d => d.Nummer, opt => opt.MapFrom(p => p.ProjNr))
                    .ForMember(d => d.Betreff, opt => opt.MapFrom(p => p.ProjBezeichnung))
                    .ForMember(d => d.Status, opt => opt.MapFrom(p => p.AuftragStatus ?? RegieHauptStatus.NichtBearbeitet))
                    .ForMember(d => d.Sachbearbeiter, opt => opt.MapFrom(p => p.SachBearb))
                    .ForMember(d => d.ZuProjekt, opt => opt.MapFrom(p => p.ZuProjNr))
                    .ForMember(d => d.KalkulationUebersicht, opt => opt.Ignore());
            });

            DtoDetailsRegie? regieInfo = await (await GetDefaultQueryAsync([vorgangNr]))
                .ProjectTo<DtoDetailsRegie>(mapper)
                .FirstOrDefaultAsync();

            // Not found and not permitted cannot be told apart at this point, so both produce the
            // same exception message.
            if (regieInfo == null)
            {
                throw new AlvedorDataException($"Der Vorgang \"{vorgangNr}\" wurde nicht gefunden, oder der Regieauftrag darf nicht angezeigt werden.");
            }

            // The overview is loaded only for a record that passed the restricted query.
            regieInfo.KalkulationUebersicht = await _vorgangAnzeigeKalkulationUebersichtService.LoadRegieUebersichtAsync(vorgangNr);

            return regieInfo;
        }

        /// <summary>
        /// Requires read level on Regie. Positions are read directly from RegiePos by PosProj and
        /// do not pass through the Regie restriction expressions used by GetDefaultQueryAsync.
        /// </summary>
        public async Task<IEnumerable<DtoVorgangPosition>> LoadPositionenAsync(DtoVorgangFilter filter)
        {
            _logger.LogTrace("{Method} ({filter})", nameof(LoadPositionenAsync), filter);
            await _rechtService.EnsureZugriffAsync(Recht.Regie, RechtLevel.Lesen);

            // The cast relies on the property returning the Regie container created by
            // GetPositionColumnDefinitions.
            var columnDefinitions = ((DtoColumnDefinitionsContainerRegie)PositionColumnDefinitionsContainer).Definitions;
            var mapper = _mapperConfigurationFactory.Create((cfg) =>
            {
                var map = cfg
                    .CreateMap<RegiePos, DtoVorgangPositionRegie>();

                // Each column definition adds its own member mapping. The map therefore depends on
                // the cached definitions, including the price flag captured when they were built.
                foreach (var def in columnDefinitions)
                {
                    ((DtoColumnDefinitionPositionBase<RegiePos, DtoVorgangPositionRegie>)def).Map(map);
                }

                // Title rows (PosSaKZ "T") are flagged as sub-headers, and all other rows get null
                // rather than false.
                map.ForMember(d => d.SubHeader, opt =>
                                       opt.MapFrom(d => d.PosSaKZ == "T" ? true : (bool?)null));
            });

            IQueryable<RegiePos> query = _ctx.RegiePos
                .Where(p => p.PosProj == filter.VorgangNr)
                .Where(p => p.PosSaSZ != "D");

            Expression<Func<RegiePos, string?>> defaultSortierungExpression = p => p.PosKey;

            if (filter.Sortierung == null)
            {
                query = query.OrderBy(defaultSortierungExpression);
            }
            else
            {
                // An unknown column id, for example 9, finds no definition, and the query falls
                // back to ordering by PosKey. The same fallback applies when AddSorting returns
                // null.
                var columnDefinition = (DtoColumnDefinitionRegieBase?)columnDefinitions.FirstOrDefault(c => c.ColumnId == filter.Sortierung.ColumnId);
                query = columnDefinition?.AddSorting(query, filter.Sortierung.Sortierung) ?? query.OrderBy(defaultSortierungExpression);
            }


            // Paging is applied after ordering, so Offset 50 with Count 25 returns rows 51 to 75
            // of the sorted set. ProjectTo then selects only the mapped values in the database
            // query.
            List<DtoVorgangPositionRegie> result = await query
                .Skip(filter.Offset)
                .Take(filter.Count)
                .ProjectTo<DtoVorgangPositionRegie>(mapper)
                .ToListAsync();

            return result;
        }

        /// <summary>
        /// Contains on the number list becomes a set-membership filter. Each restriction expression
        /// is appended as a separate Where, so a record must satisfy all of them. A null result
        /// from the rights service leaves the query unrestricted, and an empty list leaves it
        /// unchanged through Aggregate.
        /// </summary>
        async Task<IQueryable<Regie>> GetDefaultQueryAsync(IEnumerable<string> regieNummern)
        {
            _logger.LogTrace("{Method} ({regieNummern})", nameof(GetDefaultQueryAsync), regieNummern);

            IQueryable<Regie> query = _ctx.Regie
                .Where(r => regieNummern.Contains(r.ProjNr));

            var rechtBeschraenkungExpressions = await _rechtService.ErzeugeBeschraenkterRegieAdresszugriffAsync<Regie>();

            if (rechtBeschraenkungExpressions != null)
            {
                query = rechtBeschraenkungExpressions.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
            }

            return query;
        }

        /// <summary>
        /// Counts the same rows LoadPositionenAsync pages through, without the sorting and without
        /// a rights check.
        /// </summary>
        private Task<int> LoadPositionenAnzahlAsync(string vorgangNr)
        {
            _logger.LogTrace(@"{Method} ({vorgangNr})", nameof(LoadPositionenAnzahlAsync), vorgangNr);
            return _ctx.RegiePos
                .Where(p => p.PosProj == vorgangNr)
                .Where(p => p.PosSaSZ != "D")
                .CountAsync();
        }
    }
}
