/*
 * Marks a montage order as reported back. It loads the MontJourn row by id, copies the closing
 * data from the DTO onto it, sets both status fields to Rueckgemeldet, stamps the edit time and
 * user, and saves. Only after the save does it write a logbook entry. An unknown id stops the call
 * before anything is changed.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Enums.MobilerMonteur;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Eisbaer.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Eisbaer;

/// <summary>
/// Schnittstelle für den Kunden "Eisbär": meldet einen Montageauftrag mit seinen Abschlussinfos zurück.
/// </summary>
internal class EisbaerService(
    ILogger<EisbaerService> logger,
    IAlvedorContext ctx,
    IBenutzerContext benutzerContext,
    IMobilerMonteurLogbuchService mobilerMonteurLogbuchService) : IEisbaerService
{
    public async Task SetMontageauftragRueckgemeldetAsync(int montageauftragId, DtoMobilerMonteurAuftragAbschluss abschlussInfos)
    {
        logger.LogTrace("{Method} ({montageauftragId}, {abschlussInfos})", nameof(SetMontageauftragRueckgemeldetAsync), montageauftragId, abschlussInfos);

        var montageauftrag = await ctx.MontJourn.FirstOrDefaultAsync(m => m.MontJournId == montageauftragId)
                             ?? throw new AlvedorDataException($"Der Montageauftrag mit der Id {montageauftragId} ist nicht vorhanden.");

        montageauftrag.AuftrErledigt = abschlussInfos.AbschlussArt;
        montageauftrag.AuftrErledigtZusatz = abschlussInfos.AbschlussZusatz;
        montageauftrag.AuftrAusgefArb = abschlussInfos.AusgefuehrteArbeiten;
        montageauftrag.FolgeauftragBeschreibung = abschlussInfos.FolgeauftragBemerkung;
        montageauftrag.FolgeauftragPlanstunden = abschlussInfos.FolgeauftragPlanstunden;
        // A null InterneBemerkung keeps the existing remark, while an empty string still
        // overwrites it.
        montageauftrag.Bemerkung = abschlussInfos.InterneBemerkung ?? montageauftrag.Bemerkung;
        montageauftrag.Status = Status.Rueckgemeldet;
        montageauftrag.MOBStatus = MobStatus.Rueckgemeldet;
        montageauftrag.EditDate = DateTime.Now;
        montageauftrag.EditUser = benutzerContext.Anmeldekuerzel;

        // Database update failures are rethrown as AlvedorInvalidOperationException with the
        // original as inner exception. Other exceptions pass through unchanged.
        try
        {
            await ctx.SaveChangesAsync();
        }
        catch (DbUpdateException e)
        {
            throw new AlvedorInvalidOperationException($"Der Montageauftrag mit der Id {montageauftragId} konnte nicht zurückgemeldet werden.", e);
        }

        // This runs only after a successful save, so a failing logbook call leaves the order
        // already stored as reported back.
        await mobilerMonteurLogbuchService.AddEintragAsync(montageauftragId, LogbuchStatus.AuftragRueckgemeldet);
    }
}
