/*
 * Loads and saves each user's table layout for the Vorgangsanzeige, kept as JSON in Grunddaten
 * under a key made of a fixed prefix plus the numeric ErgebnisArt. LoadTableMetaAsync reads the
 * stored record and falls back to default layouts when the record is missing or cannot be
 * deserialized. Otherwise it compares the stored columns with column definitions that the injected
 * services supply and that are collected once into a static list. If definitions outnumber stored
 * columns, the missing ones are appended after the highest order and written back through
 * SaveTableMetaAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.TableMeta;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Alvedor.Api.Shared.Exceptions;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige
{
    internal class VorgangAnzeigeTableService : IVorgangAnzeigeTableService
    {
        /// <summary>
        /// Prefix of the Grunddaten key; an art whose integer value is 3 gives the key
        /// "VorgangAnzeigeMeta3".
        /// </summary>
        private const string GrdKeyTableMeta = "VorgangAnzeigeMeta";
        private readonly ILogger<VorgangAnzeigeTableService> _logger;

        private readonly IGrunddatenService _grunddatenService;
        private readonly IBenutzerContext _benutzerContext;
        private readonly IVorgangAnzeigeProjektService _vorgangAnzeigeProjektService;
        private readonly IVorgangAnzeigeRegieService _vorgangAnzeigeRegieService;
        private readonly IVorgangAnzeigeWartungService _vorgangAnzeigeWartungService;
        private readonly IVorgangAnzeigeRechnungService _vorgangAnzeigeRechnungService;
        private readonly IVorgangAnzeigeAngebotService _vorgangAnzeigeAngebotService;
        private readonly IVorgangAnzeigeEingangsrechnungService _vorgangAnzeigeEingangsrechnungService;
        private readonly IVorgangAnzeigeBestellungService _vorgangAnzeigeBestellungService;
        private readonly IVorgangAnzeigeMontageauftragService _vorgangAnzeigeMontageauftragService;

        /// <summary>
        /// Static, so one list is shared by every instance; LoadColumnDefinitions fills it on first
        /// use and never replaces its entries afterwards.
        /// </summary>
        private static readonly List<DtoColumnDefinitionsContainerBase> ColumnDefinitions = new List<DtoColumnDefinitionsContainerBase>();

        public VorgangAnzeigeTableService(ILogger<VorgangAnzeigeTableService> logger, 
                                          IGrunddatenService grunddatenService,
                                          IBenutzerContext benutzerContext,
                                          IVorgangAnzeigeProjektService vorgangAnzeigeProjektService,
                                          IVorgangAnzeigeRegieService vorgangAnzeigeRegieService,
                                          IVorgangAnzeigeWartungService vorgangAnzeigeWartungService,
                                          IVorgangAnzeigeRechnungService vorgangAnzeigeRechnungService,
                                          IVorgangAnzeigeAngebotService vorgangAnzeigeAngebotService,
                                          IVorgangAnzeigeEingangsrechnungService vorgangAnzeigeEingangsrechnungService,
                                          IVorgangAnzeigeBestellungService vorgangAnzeigeBestellungService,
                                          IVorgangAnzeigeMontageauftragService vorgangAnzeigeMontageauftragService) 
        {
            _logger = logger;
            _grunddatenService = grunddatenService;
            _benutzerContext = benutzerContext;
            _vorgangAnzeigeProjektService = vorgangAnzeigeProjektService;
            _vorgangAnzeigeRegieService = vorgangAnzeigeRegieService;
            _vorgangAnzeigeWartungService = vorgangAnzeigeWartungService;
            _vorgangAnzeigeRechnungService = vorgangAnzeigeRechnungService;
            _vorgangAnzeigeAngebotService = vorgangAnzeigeAngebotService;
            _vorgangAnzeigeEingangsrechnungService = vorgangAnzeigeEingangsrechnungService;
            _vorgangAnzeigeBestellungService = vorgangAnzeigeBestellungService;
            _vorgangAnzeigeMontageauftragService = vorgangAnzeigeMontageauftragService;
        }

        /// <summary>
        /// Returns the layout stored for the current user and Mandant, or a default layout built by
        /// the Projekt or Regie service.
        /// </summary>
        public async Task<DtoTableMeta> LoadTableMetaAsync(ErgebnisArt art)
        {
            _logger.LogTrace("{Method} ({art})", nameof(LoadTableMetaAsync), art);

            string grdKey = GrdKeyTableMeta + $"{(int)art}";

            DtoGrunddaten grunddatum = await _grunddatenService.LoadBenutzerbezogenAsync(grdKey, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);
            // A missing record or empty content yields the default: Projekt uses the project
            // service, Regie and Wartung share the Regie defaults, and any other art throws
            // AlvedorDataException. Defaults are returned as built, without patching or saving.
            if (grunddatum == null || string.IsNullOrEmpty(grunddatum.GrdInhalt))
            {
                return art switch
                {
                    ErgebnisArt.Projekt => _vorgangAnzeigeProjektService.GetDefaultTableMeta(),
                    ErgebnisArt.Regie or ErgebnisArt.Wartung => _vorgangAnzeigeRegieService.GetDefaultTableMeta(),
                    _ => throw new AlvedorDataException("Tabellenmetainformationen nicht gefunden."),
                };
            }

            DtoTableMeta tableMeta;

            try
            {
                // Unreadable JSON is logged as a warning and then handled exactly like a missing
                // record.
                tableMeta = JsonConvert.DeserializeObject<DtoTableMeta>(grunddatum.GrdInhalt);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "TableMeta konnte nicht deserialisiert werden.");
                return art switch
                {
                    ErgebnisArt.Projekt => _vorgangAnzeigeProjektService.GetDefaultTableMeta(),
                    ErgebnisArt.Regie or ErgebnisArt.Wartung => _vorgangAnzeigeRegieService.GetDefaultTableMeta(),
                    _ => throw new AlvedorDataException("Tabellenmetainformationen nicht gefunden."),
                };
            }

            // Fills the static definition list if it is still empty, so the lookup below has data.
            LoadColumnDefinitions();

            // First throws if no container carries this art, for example Wartung when its
            // container was left out during creation.
            DtoColumnDefinitionsContainerBase columnDefinition = ColumnDefinitions.First(c => c.Art == art);
            // Only the counts are compared: with 12 definitions and 10 stored columns the patch
            // runs, while equal counts skip it even if column ids differ.
            if (columnDefinition.Definitions.Count() > tableMeta.Columns.Count())
            {
                await PatchMissingTableMeta(art, tableMeta, columnDefinition);
            }

            return tableMeta;
        }

        /// <summary>
        /// Appends a DtoColumnMeta for every definition whose ColumnId is absent from the stored
        /// layout, then persists the enlarged layout.
        /// </summary>
        private async Task PatchMissingTableMeta(ErgebnisArt art, DtoTableMeta tableMeta, DtoColumnDefinitionsContainerBase columnDefinition)
        {
            _logger.LogTrace("{Method} ({art})", nameof(PatchMissingTableMeta), art);

            List<DtoColumnMeta> missingColumns = new();
            // Max throws on an empty sequence, so a stored layout with no columns fails here.
            int maxOrder = tableMeta.Columns.Max(c => c.Order);

            foreach (DtoColumBase column in columnDefinition.Definitions)
            {
                // Columns are matched by ColumnId alone; stored columns without a definition are
                // kept unchanged.
                if (tableMeta.Columns.FirstOrDefault(tc => tc.ColumnId == column.ColumnId) == null)
                {
                    // missingColumns.Count grows after each Add, so with maxOrder 9 the first
                    // missing column gets order 10 and the second 11.
                    missingColumns.Add(new DtoColumnMeta
                    {
                        ColumnId = column.ColumnId,
                        Order = maxOrder + missingColumns.Count + 1
                    });
                }
            }

            _logger.LogWarning($"Für die ErgebnisArt '{art}' der Vorgangsanzeige fehlen {missingColumns.Count} '{GrdKeyTableMeta}{(int)art}-Daten' in den Grunddaten. Diese werden nun ergänzt und persisitiert.");

            // New columns go to the end; the orders of existing columns are left as they are.
            tableMeta.Columns = tableMeta.Columns.Concat(missingColumns);

            // Saving the patched layout keeps later loads from patching the same columns again.
            await SaveTableMetaAsync(art, tableMeta);
        }

        /// <summary>
        /// Serializes the layout and writes it under the key for this art, the current user and the
        /// Mandant.
        /// </summary>
        public async Task SaveTableMetaAsync(ErgebnisArt art, DtoTableMeta tableMeta)
        {
            _logger.LogTrace("{Method} ({art})", nameof(SaveTableMetaAsync), art);

            string grdKey = GrdKeyTableMeta + $"{(int)art}";

            // The Id of any existing record is looked up first so that SaveAsync gets that
            // record's Id.
            long grunddatenId = await _grunddatenService.LoadIdByGrdSchluesselAsync(grdKey, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);

            string tableMetaJson = JsonConvert.SerializeObject(tableMeta);
            // The record is tagged with the user, the Mandant, the key as GrdNummer and the
            // VorgangsanzeigeMeta type, the same fields that LoadBenutzerbezogenAsync queries
            // with.
            DtoGrunddaten grunddatum = new()
            {
                Id = grunddatenId,
                Benutzer = _benutzerContext.Anmeldekuerzel,
                GrdInhalt = tableMetaJson,
                GrdNummer = grdKey,
                Mandant = _benutzerContext.Mandant,
                Typ = GrunddatenTyp.VorgangsanzeigeMeta
            };
            await _grunddatenService.SaveAsync(grunddatum);
        }

        /// <summary>
        /// Returns the shared static list itself, not a copy, so changes made by callers affect
        /// every instance.
        /// </summary>
        public IEnumerable<DtoColumnDefinitionsContainerBase> LoadColumnDefinitions()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadColumnDefinitions));

            // Definitions are created only while the list is empty; later calls reuse the first
            // result.
            if (!ColumnDefinitions.Any())
            {
                ColumnDefinitions.AddRange(CreateColumnDefinitions());
            }

            return ColumnDefinitions;
        }

        /// <summary>
        /// Gathers one container per art from the specialised services, with the Projekt and Regie
        /// position containers first.
        /// </summary>
        private IEnumerable<DtoColumnDefinitionsContainerBase> CreateColumnDefinitions()
        {
            _logger.LogTrace("{Method} ()", nameof(CreateColumnDefinitions));

            List<DtoColumnDefinitionsContainerBase> columnDefinitions = new()
            {
                _vorgangAnzeigeProjektService.PositionColumnDefinitionsContainer,
                _vorgangAnzeigeRegieService.PositionColumnDefinitionsContainer
            };

            // Reading the Wartung container may throw AlvedorInvalidOperationException; its
            // message is logged, Wartung is left out, and the remaining containers are still
            // added.
            try
            {
                DtoColumnDefinitionsContainerBase wartungPositionColumnDefinitionContainer = _vorgangAnzeigeWartungService.PositionColumnDefinitionsContainer;
                columnDefinitions.Add(wartungPositionColumnDefinitionContainer);
            }
            catch (AlvedorInvalidOperationException ex)
            {
                _logger.LogWarning(ex.Message);
            }

            // The other containers follow in fixed order; the project service contributes three
            // containers in all (Position, RegieZuProjekt and Nachtrag).
            columnDefinitions.AddRange(
            [
                _vorgangAnzeigeRechnungService.RechnugColumnDefinitionsContainer,
                _vorgangAnzeigeAngebotService.AngebotColumnDefinitionsContainer,
                _vorgangAnzeigeEingangsrechnungService.RechnugColumnDefinitionsContainer,
                _vorgangAnzeigeBestellungService.BestellungColumnDefinitionsContainer,
                _vorgangAnzeigeMontageauftragService.MontageauftragColumnDefinitionsContainer,
                _vorgangAnzeigeProjektService.RegieZuProjektColumnDefinitionsContainer,
                _vorgangAnzeigeProjektService.NachtragColumnDefinitionsContainer
            ]);

            return columnDefinitions;
        }
    }
}
