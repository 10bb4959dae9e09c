/*
 * Reads, writes and deletes the positions of a Montageauftrag journal through the EF Core context.
 * LoadPositionenAsync projects four position kinds into DTOs using an AutoMapper configuration
 * that can hide net prices. It turns their RTF long texts into plain text and returns them sorted
 * by PosKey. SavePositionenAsync validates the whole batch before it writes anything. It then
 * inserts entries without a PosKey and updates the others inside one serializable transaction,
 * rolling all of them back on the first failure. New position numbers come from a per-title
 * maximum list that is loaded once per save and handed to the position helper after each insert.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using IdentityServer4.Extensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Montageauftrag
{
    internal class MontageauftragPositionService : IMontageauftragPositionService
    {
        private readonly ILogger<MontageauftragPositionService> _logger;
        private readonly IAlvedorContext _ctx;
        private readonly IBenutzerContext _benutzerContext;
        private readonly IPositionHelper _positionHelper;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        private readonly IMontageAuftragHelperService _montageAuftragHelperService;
        private readonly IRtfHelper _rtfHelper;

        private readonly IRechtService _rechtService;
        /// <summary>
        /// Abschlussblatt positionen, welche das Ende eines Montageauftrags markieren.
        /// Diese haben immer einen Positionsnummer welche mit '000aA' startet.
        /// </summary>
        private const string AbschlussTextpositionPosNrPrefix = "000aA";

        public MontageauftragPositionService(ILogger<MontageauftragPositionService> logger, IAlvedorContext ctx,
            IPositionHelper positionHelper, IBenutzerContext benutzerContext, IMapperConfigurationFactory mapperConfigurationFactory,
            IMontageAuftragHelperService montageAuftragHelperService, IRtfHelper rtfHelper, IRechtService rechtService)
        {
            _logger = logger;
            _ctx = ctx;
            _positionHelper = positionHelper;
            _benutzerContext = benutzerContext;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _montageAuftragHelperService = montageAuftragHelperService;
            _rtfHelper = rtfHelper;
            _rechtService = rechtService;
        }

        public async Task<IEnumerable<DtoMobilerMonteurPositionBase>> LoadPositionenAsync(string montageauftragsnummer,
            bool mobMonteur)
        {
            _logger.LogTrace("{Method} ({montageauftragsnummer}, {mobMonteur})", nameof(LoadPositionenAsync), montageauftragsnummer, mobMonteur);

            // Defaults to showing net prices, so callers other than mobile fitters are never
            // restricted by the right.
            var nettopreisAnzeigen = true;

            // Nettopreisanzeige bei mobilen Monteuren ausschalten, wenn das Recht 411 < 10 gesetzt ist. 
            if (mobMonteur)
            {
                var recht = await _rechtService.LoadRechtByIdAsync(Recht.MobMonteurV2_AnzeigeNettopreis);
                // Any level below Lesen hides the prices; Lesen or higher keeps them visible.
                nettopreisAnzeigen = recht.Level >= RechtLevel.Lesen;
            }

            // The mapper is built per call because the net-price flag is baked into its value
            // maps, so a shared configuration could not serve both cases.
            var mapper = _mapperConfigurationFactory.Create(cfg =>
                Alvedor.Api.Service.Extensions.MappingExpressionExtensions.DtoMobilerMonteurPositionExtensions.CreateValueMapsToDtoMobilerMonteurPosition(cfg, nettopreisAnzeigen));
            // Four separate queries, one per position kind, each filtered through the MontJourn
            // navigation by order number. An unknown number yields an empty list rather than an
            // error.
            var positionen = await _ctx.MontJournPosPosition
                .TagWith("Lade Positionen")
                .Where(m => m.MontJourn.Montageauftragsnummer == montageauftragsnummer)
                .ProjectTo<DtoMobilerMonteurPosition>(mapper)
                .ToListAsync();

            var titel = await _ctx.MontJournPosTitel
                .TagWith("Lade Titel")
                .Where(m => m.MontJourn.Montageauftragsnummer == montageauftragsnummer)
                .ProjectTo<DtoMobilerMonteurTitel>(mapper)
                .ToListAsync();

            var textPositionen = await _ctx.MontJournPosTextposition
                .TagWith("Lade Textpositionen")
                .Where(m => m.MontJourn.Montageauftragsnummer == montageauftragsnummer)
                .ProjectTo<DtoMobilerMonteurTextposition>(mapper)
                .ToListAsync();

            var zuschlaege = await _ctx.MontJournPosZuschlag
                .TagWith("Lade Zuschlagspositionen")
                .Where(m => m.MontJourn.Montageauftragsnummer == montageauftragsnummer)
                .ProjectTo<DtoMobilerMonteurZuschlag>(mapper)
                .ToListAsync();

            // Collects every kind in the common base type so the RTF conversion and the sort can
            // treat them uniformly.
            var result = new List<DtoMobilerMonteurPositionBase>();
            result.AddRange(positionen);
            result.AddRange(titel);
            result.AddRange(textPositionen);
            result.AddRange(zuschlaege);

            // rtf zu Text konvertieren
            foreach (var dtoMobilerMonteurPositionBase in result)
            {
                // The conversion only changes the projected DTOs, which the context does not
                // track, so the stored RTF remains untouched.
                dtoMobilerMonteurPositionBase.Langtext = _rtfHelper.ConvertRtfToPlainText(dtoMobilerMonteurPositionBase.Langtext);
            }

            // Sorting by PosKey interleaves titles, text positions, positions and surcharges into
            // one sequence instead of keeping them grouped by kind.
            return result.OrderBy(e => e.PosKey);
        }

        /// <summary>
        /// On success the result holds one entry per submitted item, in input order, carrying the
        /// PosKey that was assigned or kept. On any failure it holds only the failing item's entry.
        /// </summary>
        public async Task<List<DtoDataSavedResult<int, string>>> SavePositionenAsync<T>(string montageauftragsnummer,
            IList<DtoSaveDataInfoPosition<int>> positionen) where T : DtoMobilerMonteurPositionBase
        {
            _logger.LogTrace("{Method} ({montageauftragsNummer}, {positionen})", nameof(SavePositionenAsync), montageauftragsnummer, positionen);

            // An empty batch throws here, before any database access.
            EnsurePositionUebergeben<DtoMobilerMonteurPositionBase>(positionen);

            // Duplicate PosKeys would make two updates target the same stored row, so the batch is
            // rejected up front.
            EnsurePosKeysEindeutig(positionen);
            _montageAuftragHelperService.EnsureMontageauftragsNummerIsSet(montageauftragsnummer);

            // Only the id and status are projected, because nothing else about the order is needed
            // for the checks or the inserts.
            var montageAuftrag = await _ctx.MontJourn.Where(m => m.Montageauftragsnummer == montageauftragsnummer)
                .Select(m => new MontJourn
                {
                    MontJournId = m.MontJournId,
                    Status = m.Status
                })
                .FirstOrDefaultAsync();

            _montageAuftragHelperService.EnsureMontageauftragVorhanden(montageauftragsnummer, montageAuftrag);
            // This dereferences the loaded projection, so it has to run after the presence check.
            EnsureMontageAuftragStatusErlaubtPositionAenderung(montageauftragsnummer, montageAuftrag);

            var montageauftragId = montageAuftrag.MontJournId;
            // This list is loaded once and passed to every AddPositionAsync call. The helper's
            // update after each insert is what lets the next new position in the same title
            // receive the following number.
            var auftragsTitelMitMaxPosNummer = await LoadTitelMitMaxPosNummerAusAuftragAsync(montageauftragsnummer);

            // Prüft ob die Abschlusstextposition gültig ist
            EnsureValidAbschlussTextposition(positionen);
            // Runs after the closing-text check because it deliberately skips closing text
            // positions and relies on them having been validated already.
            EnsureValidPositionTitel(positionen, auftragsTitelMitMaxPosNummer);
            
            // The using declaration disposes the transaction when the method returns. Each Add or
            // Update calls SaveChangesAsync inside this transaction, so earlier rows remain
            // revertible until Commit.
            using var transaction = _ctx.OpenSerializableTransaction();

            var result = new List<DtoDataSavedResult<int, string>>();

            foreach (var position in positionen)
            {
                try
                {
                    string newPosKey;

                    // A missing or empty PosKey marks a new position. Any other value must match
                    // an existing entry of this order.
                    if (string.IsNullOrEmpty(position.Payload.PosKey))
                    {
                        newPosKey = await AddPositionAsync(montageauftragId, montageauftragsnummer, position.Payload,
                            auftragsTitelMitMaxPosNummer);
                    }
                    else
                    {
                        newPosKey = await UpdatePositionAsync(montageauftragId, position.Payload);
                    }

                    result.Add(new DtoDataSavedResult<int, string>(new DtoResultSuccess())
                    {
                        ClientKey = position.ClientKey,
                        Payload = newPosKey
                    });
                }
                catch (Exception ex)
                {
                    // The inner exception is preferred so that a wrapped database error's own
                    // message reaches the client instead of the wrapper's.
                    var aex = ex.InnerException ?? ex;
                    _logger.LogError(aex, "Fehler beim Hinzufuegen der Position {position} zu Montageauftrag mit Id {montageauftragId}", position, montageauftragId);

                    // Earlier success entries are dropped because the rollback undoes those
                    // writes, so the client sees only the failing ClientKey.
                    result.Clear();
                    result.Add(new DtoDataSavedResult<int, string>(new DtoResultFailure(aex.Message))
                    {
                        ClientKey = position.ClientKey
                    });

                    // The rollback and early return skip Commit, so either all positions are saved
                    // or none are.
                    transaction.Rollback();
                    return result;
                }
            }

            transaction.Commit();
            return result;
        }

        /// <summary>
        /// Removes every entry of the given order whose PosKeyORG is null. These are the entries
        /// without an original key.
        /// </summary>
        public async Task DeleteVomMobilenMonteurHinzugefuegtePositionenAsync(int montJournId)
        {
            _logger.LogTrace("{Method} ({montJournId})", nameof(DeleteVomMobilenMonteurHinzugefuegtePositionenAsync), montJournId);

            var positionen = await _ctx.MontJournPos
                .Where(m => m.MontJourn.MontJournId == montJournId && m.PosKeyORG == null)
                .ToListAsync();

            // kein positionen vom mobilen Monteur hinzugefügt
            if (!positionen.Any())
            {
                // Returning early avoids a SaveChangesAsync call when there is nothing to remove.
                return;

            }

            _ctx.MontJournPos.RemoveRange(positionen);
            await _ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Empty keys are ignored because they stand for new positions. For example, the keys "A1",
        /// "A1" and "" produce a group "A1" with a count of 2, which throws.
        /// </summary>
        private static void EnsurePosKeysEindeutig(IEnumerable<DtoSaveDataInfoPosition<int>> positionen)
        {
            if (positionen.Where(p => !string.IsNullOrEmpty(p.Payload.PosKey)).GroupBy(p => p.Payload.PosKey)
                .Select(g => new {g.Key, Count = g.Count()}).Any(x => x.Count > 1))
            {
                throw new AlvedorInvalidOperationException("Es wurden Positionen mit identischem PosKey übergeben.");
            }
        }

        private static void EnsurePositionUebergeben<T>(IEnumerable<DtoSaveDataInfo<int, T>> positionen) where T : DtoMobilerMonteurPositionBase
        {
            if (!positionen.Any())
            {
                throw new AlvedorInvalidOperationException("Es wurden keine Positionen übergeben.");
            }
        }

        private static void EnsureMontageAuftragStatusErlaubtPositionAenderung(string montageauftragsNummer, MontJourn entity)
        {
            // Relies on the ordering of the status values, so any status ranked after Erfasst
            // blocks both adding and updating.
            if (entity.Status > Model.Values.Montageauftrag.Status.Erfasst)
            {
                throw new AlvedorInvalidOperationException($"Dem Montageauftrag '{montageauftragsNummer}' können aufgrund seines Status '{entity.Status}' " +
                    $"keine Positionen hinzugefügt werden!");
            }
        }

        /// <summary>
        /// Enforces consistent titling. If the order already has a titled group, every submitted
        /// non-text position needs a title that already exists. If the order has no titled group,
        /// none may carry a title. Text positions and closing text positions are exempt.
        /// </summary>
        private static void EnsureValidPositionTitel<T>(IEnumerable<DtoSaveDataInfo<int, T>> positionen,
            IReadOnlyCollection<DtoTitelMaxPosNr> auftragsTitelMitMaxPosNummer)
            where T : DtoMobilerMonteurPositionBase
        {
            // Abschlusstextpositionen wurden bereits überprüft und können an dieser Stelle ignoriert werden
            var gefiltertePositionen = positionen.Where(p =>
                    string.IsNullOrEmpty(p.Payload.Positionsnummer) ||
                    !p.Payload.Positionsnummer.StartsWith(AbschlussTextpositionPosNrPrefix))
                .Where(p => p.Payload is not DtoMobilerMonteurTextposition)
                .ToList();

            if (!gefiltertePositionen.Any())
            {
                return;
            }

            // Grouping reduces the batch to its distinct titles, where null and "" each form their
            // own key.
            var positionenNachTitel = gefiltertePositionen.GroupBy(p => p.Payload.PosTitel)
                .Select(p => p.Key)
                .ToList();
                
            var containsPositionenMitTitel = positionenNachTitel.Any(p => !p.IsNullOrEmpty());
            var containsPositionenOhneTitel = positionenNachTitel.Any(p => p.IsNullOrEmpty());

            // For example, if the order has title "01" and the batch contains titles "01" and
            // null, the first check throws. A batch with titles "01" and "02" fails the second
            // check instead.
            if (auftragsTitelMitMaxPosNummer.Any(p => p.IsTitelVorhanden()))
            {
                if (containsPositionenOhneTitel)
                {
                    throw new AlvedorInvalidOperationException(
                        "Der Auftrag enthält bereits Positionen mit Titel, es wurden jedoch Positionen ohne Titel (ausgenommen Textpositionen) übergeben.");
                }

                // The comparison is exact, so a submitted "" does not match a stored null. Both
                // checks are passed only by a fully titled batch whose titles all exist.
                if (!positionenNachTitel.All(t => auftragsTitelMitMaxPosNummer
                    .Any(p => p.Titel == t)))
                {
                    throw new AlvedorInvalidOperationException(
                        "Nicht alle Titel der Positionen exisitieren im Montageauftrag.");
                }
            }
            else if (containsPositionenMitTitel)
            {
                throw new AlvedorInvalidOperationException(
                    "Der Auftrag enthält keine Positionen mit Titel, es wurden jedoch Positionen mit Titel übergeben.");
            }
        }

        /// <summary>
        /// Validates batch items whose Positionsnummer carries the closing prefix. Such items must
        /// have no title and must not share a number with each other.
        /// </summary>
        private void EnsureValidAbschlussTextposition<T>(
            IEnumerable<DtoSaveDataInfo<int, T>> positionen) where T : DtoMobilerMonteurPositionBase
        {
            var abschlussTextpositionen = positionen
                .Where(p => !string.IsNullOrEmpty(p.Payload.Positionsnummer) &&
                            p.Payload.Positionsnummer.StartsWith(AbschlussTextpositionPosNrPrefix)).ToList();

            if (!abschlussTextpositionen.Any())
            {
                return;
            }

            // Eine Abschlusstextposition darf keinen Titel haben
            if (abschlussTextpositionen.Any(t => !string.IsNullOrEmpty(t.Payload.PosTitel)))
            {
                throw new AlvedorInvalidOperationException("Eine Abschlusstextposition darf keinen Titel haben.");
            }

            // Es darf nur eine Abschlusstextposition mit einer Positionsnummer geben
            if (abschlussTextpositionen.GroupBy(p => p.Payload.Positionsnummer)
                .Any(g => g.Count() > 1))
            {
                throw new AlvedorInvalidOperationException(
                    "Es dürfen nicht mehrere Abschlusstextpositionen mit der gleichen Positionsnummer übergeben werden");
            }
        }

        /// <summary>
        /// Returns the PosKey of the newly stored entry, and advances the per-title counter only
        /// for regular positions.
        /// </summary>
        private async Task<string> AddPositionAsync(int montageauftragId, string montageauftragsNummer,
            DtoMobilerMonteurPositionBase position, List<DtoTitelMaxPosNr> auftragsTitelMitMaxPosNummer)
        {
            _logger.LogTrace(
                "{Method} ({montageauftragId}, {montageauftragsNummer}, {position}, {auftragsTitelMitMaxPosNummer})",
                nameof(AddPositionAsync), montageauftragId, montageauftragsNummer, position, auftragsTitelMitMaxPosNummer);

            // Normalizes an empty title to null so that empty and missing titles are stored alike
            // and fall into the same title group.
            if(position.PosTitel == "")
            {
                position.PosTitel = null;
            }

            string neuePosNr;

            // Abschlusstextpositionen haben bereits eine Positionsnummer welche berücksichtigt werden muss
            if (IsPositionNrAbschlusstextPosNr(position))
            {
                // A closing text position keeps its supplied number and leaves the counter list
                // unchanged.
                neuePosNr = position.Positionsnummer;
            }
            else
            {
                // The next number is derived from the current maximum of this title in the shared
                // list. Recording it straight away keeps later items of the same batch from
                // receiving the same number.
                neuePosNr = _positionHelper.GetNextPositionsNummer(position.PosTitel, auftragsTitelMitMaxPosNummer);
                _positionHelper.UpdatePositionsNummer(position.PosTitel, auftragsTitelMitMaxPosNummer, neuePosNr);
            }

            return await InsertPositionAsync(montageauftragId, montageauftragsNummer, position, neuePosNr);
        }

        private static bool IsPositionNrAbschlusstextPosNr(DtoMobilerMonteurPositionBase position)
        {
            return !string.IsNullOrEmpty(position.Positionsnummer) &&
                   position.Positionsnummer.StartsWith(AbschlussTextpositionPosNrPrefix);
        }

        private async Task<string> InsertPositionAsync(int montageauftragId, string montageauftragsNummer,
            DtoMobilerMonteurPositionBase position, string neuePosNr)
        {
            _logger.LogTrace(
                "{Method} ({montageauftragId}, {montageauftragsNummer}, {position})",
                nameof(InsertPositionAsync), montageauftragId, montageauftragsNummer, position);

            // The key combines title, new number, the item's PosUNr and the order number, as
            // computed by the position helper.
            var posKey =
                this._positionHelper.CreateNewPoskey(position.PosTitel, neuePosNr, position.PosUNr, montageauftragsNummer);

            // Only regular positions and text positions can be inserted. Titles and surcharges
            // fall through to the default branch, which throws and aborts the whole batch.
            switch (position)
            {
                case DtoMobilerMonteurPosition pos:

                    var newMontjournPosition = new MontJournPosPosition
                    {
                        MontJournId = montageauftragId,
                        PosKey = posKey,
                        PosNr = neuePosNr ?? "",
                        PosTitel = pos.PosTitel,
                        PosArtNr = pos.GetArtikelNummerForDb(),
                        PosEinh = pos.Einheit,
                        PosMenge = (double)pos.Menge,
                        PosDatErfas = DateTime.Now,
                        PosVonErfas = _benutzerContext.Anmeldekuerzel,
                        PosProj = montageauftragsNummer,
                        PositionKennzeichen = 0,
                        PosText1 = pos.Kurztext1,
                        PosText2 = pos.Kurztext2,
                        PosLText = pos.Langtext,
                        PosKoArt = pos.Kostenart ?? 90,
                        PosEP = (double)pos.Einzelpreis,
                        PosGP = (double)pos.Gesamtpreis,
                        CheckDate = DateTime.Now,
                    };

                    _ctx.MontJournPos.Add(newMontjournPosition);
                    // Each insert is saved immediately so that the entry exists within the open
                    // transaction before the next item is processed.
                    await _ctx.SaveChangesAsync();

                    return newMontjournPosition.PosKey;
                case DtoMobilerMonteurTextposition textPosition:
                    var newMontJournPosition = new MontJournPosTextposition
                    {

                        MontJournId = montageauftragId,
                        PosKey = posKey,
                        PosNr = neuePosNr ?? "",
                        PosTitel = textPosition.PosTitel,
                        PosDatErfas = DateTime.Now,
                        PosVonErfas = _benutzerContext.Anmeldekuerzel,
                        PosProj = montageauftragsNummer,
                        TextKennzeichen = 0,
                        PosText1 = textPosition.Kurztext1,
                        PosText2 = textPosition.Kurztext2,
                        PosLText = textPosition.Langtext,
                        CheckDate = DateTime.Now,
                    };

                    _ctx.MontJournPos.Add(newMontJournPosition);
                    await _ctx.SaveChangesAsync();

                    return newMontJournPosition.PosKey;
                default:
                    throw new AlvedorInvalidOperationException($"Position von Positionstyp '{position.GetType()}' darf nicht hinzugefuegt werden.");
            }
        }

        /// <summary>
        /// Looks up the entry by order id and PosKey. A key from another order is treated as not
        /// found.
        /// </summary>
        private async Task<string> UpdatePositionAsync(int montageauftragId, DtoMobilerMonteurPositionBase position)
        {
            _logger.LogTrace("{Method} ({montageauftragId}, {position})", nameof(UpdatePositionAsync), montageauftragId, position);

            var entity = await _ctx.MontJournPos.FirstOrDefaultAsync(m =>
                    m.MontJournId == montageauftragId &&
                    m.PosKey == position.PosKey);

            if (entity == null)
            {
                throw new AlvedorInvalidOperationException($"Position mit PosKey '{position.PosKey}' ist nicht im Montageauftrag enthalten."
                    );
            }

            // Null and empty titles count as equal here. For example, a stored null and a
            // submitted "" pass, while a stored "01" and a submitted "02" throw.
            if ((entity.PosTitel ?? "") != (position.PosTitel ?? ""))
            {
                throw new AlvedorInvalidOperationException("Ändern des Positiontitels nicht erlaubt.");
            }

            // A text position update leaves article, quantity, unit and prices alone and only
            // touches the texts and the change stamps.
            switch (position)
            {
                case DtoMobilerMonteurPosition pos:

                    entity.PosArtNr = pos.GetArtikelNummerForDb();
                    entity.PosEinh = pos.Einheit;
                    entity.PosMenge = (double)pos.Menge;
                    entity.PosDatAend = DateTime.Now;
                    entity.CheckDate = DateTime.Now;
                    entity.PosVonAend = _benutzerContext.Anmeldekuerzel;
                    entity.PosText1 = pos.Kurztext1;
                    entity.PosText2 = pos.Kurztext2;
                    entity.PosLText = pos.Langtext;

                    // Same fallback as on insert: with no cost type supplied, 90 is written.
                    entity.PosKoArt = pos.Kostenart ?? 90;

                    entity.PosEP = (double)pos.Einzelpreis;
                    entity.PosGP = (double)pos.Gesamtpreis;
                    break;
                case DtoMobilerMonteurTextposition textPosition:
                    entity.PosDatAend = DateTime.Now;
                    entity.CheckDate = DateTime.Now;
                    entity.PosVonAend = _benutzerContext.Anmeldekuerzel;
                    entity.PosText1 = textPosition.Kurztext1;
                    entity.PosText2 = textPosition.Kurztext2;
                    entity.PosLText = textPosition.Langtext;
                    break;
                default:
                    // Titles and surcharges can be loaded but never changed through this path.
                    throw new AlvedorInvalidOperationException($"Position von Positionstyp '{position.GetType()}' darf nicht geaendert werden.");
            }

            await _ctx.SaveChangesAsync();

            // The key never changes on update, so the submitted one is returned.
            return position.PosKey;
        }

        public Task<string> LoadLastTitelForMontageauftragAsync(string montageauftragsNummer)
        {
            // Filters on PosProj, the order number stored on each entry when it is inserted,
            // rather than on the MontJourn navigation. With no entries the result is null.
            return _ctx.MontJournPos.Where(m => m.PosProj == montageauftragsNummer)
                .OrderByDescending(s => s)
                .Select(m => m.PosTitel)
                .FirstOrDefaultAsync();
        }

        private Task<List<DtoTitelMaxPosNr>> LoadTitelMitMaxPosNummerAusAuftragAsync(string montageauftragsNummer)
        {
            // Groups all entries of the order by title, null included, and takes each group's
            // highest PosNr. This is the starting point the position helper uses for numbering.
            return _ctx.MontJournPos.Where(m => m.MontJourn.Montageauftragsnummer == montageauftragsNummer)
                .GroupBy(m => m.PosTitel)
                .Select(p => new DtoTitelMaxPosNr
                {
                    Titel = p.Key,
                    MaxPosNr = p.Max(x => x.PosNr)
                })
                .ToListAsync();
        }
    }
}
