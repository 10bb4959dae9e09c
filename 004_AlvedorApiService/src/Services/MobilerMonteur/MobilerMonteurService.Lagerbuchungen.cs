/*
 * Saves a batch of position stock bookings for one Montageauftrag inside a single serializable
 * transaction, loads article catalogues together with a per-catalogue article count, and reads and
 * acknowledges pending order changes from MontStrgTerminVerschiebungMm. It also provides private
 * helpers that remove OneWay documents, hand a Termin participant over from one personnel number
 * to another, and check preconditions. These checks throw AlvedorInvalidOperationException when a
 * rule is broken. Every method starts with a trace log of its arguments.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Dto.Mobilermonteur;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Enums.MobilerMonteur;
using Alvedor.Api.Service.Enums.Montageauftrag;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Services.Mobilermonteur.Contracts;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal partial class MobilerMonteurService : IMobilerMonteurService
    {
        /// <summary>
        /// The batch is all-or-nothing. Each position is added or updated in order; the first
        /// failure discards all earlier results, rolls back and returns a single failure entry. For
        /// example, with three positions where the second fails, the caller gets one failure
        /// carrying the second position's ClientKey, and the first position's change is undone.
        /// </summary>
        public async Task<List<DtoDataSavedResult<int, string>>> SavePositionLagerbuchungenAsync<T>(string montageauftragsnummer, IList<DtoSaveDataInfoPositionLagerbuchung<int>> lagerBuchungPositionLager) where T : DtoMontageauftragPositionLager
        {
            _logger.LogTrace("{Method}<{T}> ({montageauftragsNummer}, {lagerBuchungPositionLager})", nameof(SavePositionLagerbuchungenAsync), typeof(T), montageauftragsnummer, lagerBuchungPositionLager);
            // Validation runs before the transaction exists, so a failure here propagates to the
            // caller instead of becoming a result entry.
            await _montageAuftragHelperService.ValidateMontageauftragAsync(montageauftragsnummer);
            var transaction = _ctx.OpenSerializableTransaction();
            try
            {
                var result = new List<DtoDataSavedResult<int, string>>();
                foreach (var position in lagerBuchungPositionLager)
                {
                    try
                    {
                        long? resultChange;
                        // A payload without an Id counts as a new booking; any Id, even one that
                        // matches no existing row, is routed to the update path.
                        if (position.Payload.Id == null)
                        {
                            resultChange = await AddPositionLagerbuchungAsync(montageauftragsnummer, position.Payload);
                        }
                        else
                        {
                            resultChange = await UpdatePositionLagerbuchungAsync(montageauftragsnummer, position.Payload);
                        }

                        // The returned change value is sent back as text; a null long? becomes an
                        // empty string.
                        result.Add(new DtoDataSavedResult<int, string>(new DtoResultSuccess())
                        {
                            ClientKey = position.ClientKey,
                            Payload = resultChange.ToString()
                        });
                    }
                    catch (Exception exception)
                    {
                        // The inner exception's message is preferred when there is one, so the
                        // client sees the underlying cause rather than a wrapper's text.
                        var innerException = exception.InnerException ?? exception;
                        _logger.LogError(innerException, "Fehler beim Hinzufuegen der LagerbuchungPosition {position} zu Montageauftrag mit MontageauftragsNummmer {montageauftragId}", position, montageauftragsnummer);
                        // Earlier success entries are dropped because the rollback below undoes
                        // their changes.
                        result.Clear();
                        result.Add(new DtoDataSavedResult<int, string>(new DtoResultFailure(innerException.Message))
                        {
                            ClientKey = position.ClientKey,
                        });
                        transaction.Rollback();
                        return result;
                    }
                }
                // Commit is reached only when every position succeeded; an exception thrown by
                // Commit itself is not caught here and leaves the method.
                transaction.Commit();
                return result;
            }
            finally
            {
                // The finally block disposes the transaction on every exit path: commit, early
                // return after rollback, or an escaping exception.
                transaction?.Dispose();
            }
        }

        public async Task<IEnumerable<DtoKatalog>> LoadArtikelKatalogeAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadArtikelKatalogeAsync));
            DtoKatalogSyncEinstellungenMobV2 syncEinstellungen = await _artikelSyncSettingService.LoadKatalogSyncEinstellungenAsync();

            // A non-empty catalogue list in the sync settings restricts loading to those
            // catalogues; an empty list loads all of them. ToList materialises the result, so the
            // counts set below stay on the same objects that are returned.
            var kataloge = syncEinstellungen.Kataloge.Any() ?
                (await _katalogService.LoadKatalogeAsync(syncEinstellungen.Kataloge)).ToList() :
                (await _katalogService.LoadKatalogeAsync()).ToList();
            
            await PatchArtikelanzahl(kataloge, syncEinstellungen);
            return kataloge;
        }

        /// <summary>
        /// Sets Anzahl on each catalogue in place, using one awaited count query per catalogue, one
        /// after another.
        /// </summary>
        private async Task PatchArtikelanzahl(IEnumerable<DtoKatalog> kataloge, DtoKatalogSyncEinstellungenMobV2 syncEinstellungen)
        {
            _logger.LogTrace("{Method} ({katalog}, {syncEinstellungen})", nameof(PatchArtikelanzahl), kataloge, syncEinstellungen);
            foreach (var katalog in kataloge)
            {
                katalog.Anzahl = await _mobilerMonteurArtikelService.GetArtikelCountAsync(katalog, syncEinstellungen);
            }
        }

        public async Task<IEnumerable<DtoMobilerMonteurAuftragAenderung>> GetAuftragAenderungenAsync(IList<int> montjournIds, IList<int> terminIds, DateTime checkDate)
        {
            _logger.LogTrace("{Method} (({montjournIds}), ({terminIds}), ({checkDate}))", nameof(GetAuftragAenderungenAsync), montjournIds, terminIds, checkDate);
            // A mapping configuration is built on each call. A null ActionKey maps to enum value
            // 0.
            var config = _mapperConfigurationFactory.Create(cfg => cfg
                .CreateMap<MontStrgTerminVerschiebungMm, DtoMobilerMonteurAuftragAenderung>()
                .ForMember(t => t.ActionKey, opt => opt.MapFrom(m => (ActionKey)(m.ActionKey ?? 0)))
                .ForMember(t => t.MmSync, opt => opt.MapFrom(m => m.MMSync))
                .ForMember(t => t.MmSyncAm, opt => opt.MapFrom(m => m.MMSyncAm))
                .ForMember(t => t.MontJournId, opt => opt.MapFrom(m => m.fkMontJournID))
                .ForMember(t => t.MmAenderungAkzeptiert, opt => opt.MapFrom(m => m.MMAenderungAkzeptiert))
                .ForMember(t => t.MmAenderungBemerkung, opt => opt.MapFrom(m => m.MMAenderungBemerkung))
            );

            // A row qualifies if it belongs to one of the given MontJourn ids or Termin ids. It
            // must also not be synced yet, and its MMSyncAm must be after checkDate or null. For
            // example, with checkDate set to noon, an unsynced row stamped at 11:00 is excluded,
            // while one stamped at 13:00 or never stamped is included.
            return await _ctx.MontStrgTerminVerschiebungMm
                .Where(m => ((m.fkMontJournID != null && montjournIds.Contains((int)m.fkMontJournID)) || m.TerminId != null && terminIds.Contains((int)m.TerminId)))
                .Where(m => m.MMSync == false && (m.MMSyncAm > checkDate || m.MMSyncAm == null))
                .ProjectTo<DtoMobilerMonteurAuftragAenderung>(config)
                .ToListAsync();
        }

        public async Task SetAuftragAenderungAsync(int id, bool akzeptiert, string bemerkung, Bearbeitungsstatus auftragsstatus)
        {
            _logger.LogTrace("{Method} ({id}),({akzeptiert}),({bemerkung}) ,({auftragsstatus})", nameof(SetAuftragAenderungAsync), id, akzeptiert, bemerkung, auftragsstatus);
            // The write-permission check is needed only when a change is rejected on an order that
            // is not Abgeschlossen. Accepting a change, or rejecting one on a closed order, skips
            // the check.
            if (!akzeptiert && auftragsstatus != Bearbeitungsstatus.Abgeschlossen)
            {
                await _rechtService.EnsureZugriffAsync(Shared.Dto.Recht.Recht.MobilerMonteurV2_UpdateMontageauftraege, Shared.Dto.Recht.RechtLevel.Schreiben);
            }
            try
            {
                // The row is looked up by AutoId.
                var entity = await _ctx.MontStrgTerminVerschiebungMm.Where(m => m.AutoId == id).FirstOrDefaultAsync();
                entity.EditDate = DateTime.Now;
                entity.EditUser = _benutzerContext.Anmeldekuerzel;
                entity.MMAenderungAkzeptiert = akzeptiert;
                // Marking the row as synced with a timestamp takes it out of the result set of
                // GetAuftragAenderungenAsync.
                entity.MMSync = true;
                entity.MMSyncAm = DateTime.Now;
                entity.MMAenderungBemerkung = bemerkung;
                await _ctx.SaveChangesAsync();
            }
            catch (DbUpdateException ex)
            {
                // Only database update failures are wrapped; the original exception is kept as the
                // inner exception.
                throw new AlvedorInvalidOperationException($"Die Auftragsaenderung mit der Id: {id} konnte nicht aktualisiert werden.", ex);
            }
        }

        private async Task DeleteExistingOneWayDokumenteFromMontageauftragAsync(int montJournId)
        {
            _logger.LogTrace("{Method} ({montJournId})", nameof(DeleteExistingOneWayDokumenteFromMontageauftragAsync), montJournId);
            try
            {
                // Only the ids are queried, so the document payloads themselves are not loaded.
                var oneWayDokumentIds = await _ctx.MontJournBase64Items
                    .Where(a => a.MontJournId == montJournId)
                    .Where(a => a.UebertragungsArt == (int)UebertragungsArt.OneWay)
                    .Select(a => a.Id)
                    .ToListAsync();

                // With nothing to delete, the method returns without calling SaveChangesAsync.
                if (!oneWayDokumentIds.Any())
                    return;

                // Stub entities that carry only the key are enough for EF Core to issue deletes by
                // Id.
                var entitiesToRemove = oneWayDokumentIds.Select(oneWayDokumentId => new MontJournBase64Items { Id = oneWayDokumentId });
                _ctx.MontJournBase64Items.RemoveRange(entitiesToRemove);
                await _ctx.SaveChangesAsync();
            }
            catch (DbUpdateException ex)
            {
                throw new AlvedorInvalidOperationException($"OneWay Dokumente mit der MontJournId {montJournId} konnten nicht geloescht werden.", ex);
            }
        }

        private async Task SaveDelegatedTerminAsync(int vonPersonalNr, int aufPersonalNr, DtoTermin termin)
        {
            _logger.LogTrace("{Method} ({aufPersonalNr}, {vonPersonalNr}, {termin})", nameof(SaveDelegatedTerminAsync), aufPersonalNr, vonPersonalNr, termin);
            // The participant list is edited as a copy and then written back to the termin before
            // saving.
            var existingPersTeilnehmenTermin = termin.MontStrgPers.ToList();
            // Personnel numbers are compared as strings, and only participants whose PersArt is
            // Personal count.
            var teilnehmerVonPersonal = existingPersTeilnehmenTermin.FirstOrDefault(t => t.PersNr == $"{vonPersonalNr}" && t.PersArt == Persart.Personal);
            var delegiertAufPersonal = existingPersTeilnehmenTermin.FirstOrDefault(t => t.PersNr == $"{aufPersonalNr}" && t.PersArt == Persart.Personal);
            if (teilnehmerVonPersonal != null)
            {
                existingPersTeilnehmenTermin.Remove(teilnehmerVonPersonal);
            }

            // The target is added only if missing, so delegating to someone who already takes part
            // produces no duplicate entry.
            if (delegiertAufPersonal == null)
            {
                existingPersTeilnehmenTermin.Add(new DtoTerminTeilnehmer()
                {
                    PersArt = Persart.Personal,
                    PersNr = $"{aufPersonalNr}",
                    TerminId = termin.TerminId
                });
            }

            termin.MontStrgPers = existingPersTeilnehmenTermin;
            await _terminService.SaveTerminAsync(termin, false, true);
        }

        /// <summary>
        /// The check passes when the order is null or has no Hauptmonteur. It throws only when a
        /// Hauptmonteur is set and differs from personalNr.
        /// </summary>
        private static void EnsureHauptmonteurMontageauftrag(MontJourn montageauftrag, int personalNr)
        {
            if (montageauftrag != null)
                if (montageauftrag.Hauptmonteur is not null && montageauftrag.Hauptmonteur != personalNr)
                {
                    throw new AlvedorInvalidOperationException($"Das Personal {personalNr} ist nicht Hauptmonteur des Montageauftrags!");
                }
        }

        private static void EnsureDelegierenAufPersonalnummer(int vonPersonalNr, int aufPersonalNr)
        {
            if (aufPersonalNr == vonPersonalNr)
            {
                throw new AlvedorInvalidOperationException($"Die neue Personalnummer {aufPersonalNr} darf nicht der alten Personalnummer {vonPersonalNr} entsprechen!");
            }
        }

        private static void EnsureMontageauftragMitTerminVerknuepft(DtoTermin termin, MontJourn entity)
        {
            // A null entity compares as a null TerminId.
            if (termin.TerminId != entity?.TerminId)
            {
                throw new AlvedorInvalidOperationException("Der Montageauftrag ist nicht mit dem Termin verknüpft!");
            }
        }

        private async Task EnsureMontageauftragEmpfaengerLizenziertFuerMobMonteurAsync(int aufPersonalNr)
        {
            // The personnel number must resolve to a non-empty user short code before any licence
            // can be checked.
            string? empfaengerBenutzer = await _personalHelper.GetBenutzerkuerzelAsync(aufPersonalNr);
            if (string.IsNullOrEmpty(empfaengerBenutzer))
            {
                throw new AlvedorInvalidOperationException($"Der Personalnummer {aufPersonalNr} wurde kein korrespondierender Benutzer zugeordnet");
            }

            // Either a V2 licence or V1 user status is enough. Because || short-circuits, the V1
            // lookup runs only when the V2 check returns false.
            bool notLicensed = !((await _licenseService.IsUserMobMonteurV2LicensedAsync(empfaengerBenutzer)) || (await _personalHelper.IsUserMobMonteurV1AnwenderAsync(aufPersonalNr)));

            if (notLicensed)
            {
                throw new AlvedorInvalidOperationException($"Der korrespondierende Benutzer {empfaengerBenutzer} zur Personalnummer {aufPersonalNr} besitzt keine Lizenz für den mob.Monteur!");
            }
        }
    }
}
