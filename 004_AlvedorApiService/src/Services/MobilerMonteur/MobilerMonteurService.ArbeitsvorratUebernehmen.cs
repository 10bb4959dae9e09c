/*
 * Moves a Montageauftrag from the work pool onto the current user's mobile device. After the
 * rights check, the order must exist and must not yet have reached WirdDurchgeführt. Inside a
 * serializable transaction, an order without a linked Termin gets a new one with the user as
 * participant; an order with a Termin gets the user added as participant if missing. Status,
 * MOBStatus and Hauptmonteur are then set, the changes are saved, a logbook entry is written and
 * the transaction is committed. Database update failures are rethrown as an invalid-operation
 * exception.
 */
using System.Data;
using System.Transactions;
using AutoMapper;
using ICSharpCode.SharpZipLib.Zip;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Enums.MobilerMonteur;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

using System.Drawing.Imaging;
using Microsoft.EntityFrameworkCore;
using Alvedor.Api.Model.Entities.Termindaten;
using System.Security.Cryptography;

namespace Alvedor.Api.Service.Services.MobilerMonteur;

internal partial class MobilerMonteurService : IMobilerMonteurService
{
    public async Task TakeMontageauftragAusArbeitsvorratAsync(int montageauftragId)
    {
        _logger.LogTrace(
            "{Method} ({montageauftragId})",
            nameof(TakeMontageauftragAusArbeitsvorratAsync),
            montageauftragId);

        // The full-access right for the mobile fitter is checked before anything is read from the
        // database.
        await _rechtService.EnsureZugriffAsync(Recht.MobileMonteur, RechtLevel.VollzugriffDarf);

        try
        {
            var entity = await _ctx.MontJourn.Where(m => m.MontJournId == montageauftragId)
                .FirstOrDefaultAsync();

            EnsureMontageauftragVorhanden(montageauftragId, entity);

            // Status is compared by order, so any status at or beyond WirdDurchgeführt is
            // rejected, including an order this method has already taken.
            if (entity.Status >= Status.WirdDurchgeführt)
            {
                throw new AlvedorConflictException(
                    $"Der Montageauftrag mit der Id: {montageauftragId} kann aufgrund seines Status '{entity.Status}' " +
                    $"nicht an das mobile Geraet uebertragen werden!");
            }

            // Keeps the read-check-update below in one serializable transaction; if an exception
            // escapes before Commit, disposal ends it uncommitted.
            using var transaction = _ctx.OpenSerializableTransaction();

            // Both null and -1 mean that no Termin is linked yet.
            if (entity.TerminId == null || entity.TerminId == -1)
            {
                string vorgangsNr;
                string wartTerminNr;

                // For maintenance orders, the Termin's Vorgangsnr takes the plant number and the
                // order's own VorgangsNr goes into WartTerminNr; other kinds leave WartTerminNr
                // empty.
                if (entity.Vorgangsart == Vorgangsart.Wartung)
                {
                    vorgangsNr = entity.WAnlagenNr;
                    wartTerminNr = entity.VorgangsNr;
                }
                else
                {
                    vorgangsNr = entity.VorgangsNr;
                    wartTerminNr = "";
                }

                var termin = new DtoTermin
                {
                    TerminVon = entity.Termin,
                    TerminBis = entity.TerminBis,
                    Vorgangsnr = vorgangsNr,
                    Betreff = entity.Betreff,
                    Beschreibung = entity.Bemerkung,
                    Adresse = new DtoAdresse
                    {
                        AdrNrGes = entity.AdrNrGes
                    },
                    WartTerminNr = wartTerminNr,
                    TypId = entity.Vorgangsart.ToTypId(),
                    MontStrgPers = [
                        new DtoTerminTeilnehmer
                        {
                            // The current user is the only participant of the new Termin.
                            PersArt = Persart.Personal, PersNr = $"{_benutzerContext.Personalnummer}"
                        }]
                };

                // The returned id links the order to the new Termin and is persisted by the
                // SaveChangesAsync below.
                entity.TerminId = await _terminService.SaveTerminAsync(termin, false);
            }
            else
            {
                // Looks for the current user as a Personal participant of the already linked
                // Termin.
                if (!await _ctx.MontStrgPers.Where(
                            t => t.TerminId == entity.TerminId)
                        .Where(
                            t => t.PersNr == $"{_benutzerContext.Personalnummer}" &&
                            t.PersArt == Persart.Personal)
                        .AnyAsync())
                {
                    // A Geplant order whose Termin lacks the user belongs to someone else; other
                    // statuses below WirdDurchgeführt just add the user.
                    if (entity.Status == Status.Geplant)
                    {
                        throw new AlvedorConflictException(
                            $"Der Montageauftrag mit der Id: {montageauftragId} ist bereits anderem " +
                            $"Personal zugewiesen!");
                    }

                    await _terminService.AddTeilnehmerAsync(new DtoTerminTeilnehmer
                    {
                        TerminId = entity.TerminId.Value,
                        PersArt = Persart.Personal,
                        PersNr = _benutzerContext.Personalnummer.ToString()
                    });
                }
            }

            entity.Status = Status.WirdDurchgeführt;
            entity.MOBStatus = MobStatus.NichtBearbeitet;
            entity.Hauptmonteur = _benutzerContext.Personalnummer;

            // Persists the new status and any new TerminId before the logbook entry is written.
            await _ctx.SaveChangesAsync();

            await _mobilerMonteurLogbuchService.AddEintragAsync(
                montageauftragId,
                LogbuchStatus.Uebertragen);

            // Commit is the last step and is reached only if every earlier step succeeded.
            transaction.Commit();
        }
        catch (DbUpdateException ex)
        {
            // Only DbUpdateException is wrapped; conflict and rights exceptions pass through
            // unchanged.
            throw new AlvedorInvalidOperationException(
                $"Der Montageauftrag mit der Id: {montageauftragId} konnte nicht geaendert werden.",
                ex);
        }
    }

}
