/*
 * Creates and removes parent–child links between workflow activities, each stored as a
 * WflowVerknuepfungen row whose key is the string "parentId|childId". Both operations first
 * require manage-level rights on workflow setup, then check the request against the existing links
 * returned by GetVerknuepfungenPlainAsync. If the checks pass, they save the change and call
 * SaveGeaendertAsync for the parent and then the child. Adding rejects self-links, unknown
 * activities and conflicting existing links, while deleting rejects unknown keys, the root link
 * and a child that still has children.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#nullable enable

namespace Alvedor.Api.Service.Services.Aktivitaet;

internal class AktivitaetenVerknuepfungService : IAktivitaetenVerknuepfungService
{
    private readonly ILogger<AktivitaetenVerknuepfungService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IRechtService _rechtService;
    private readonly IAktivitaetenServiceContextSql _aktivitaetenServiceContextSql;
    private readonly IAktivitaetenService _aktivitaetenService;

    public AktivitaetenVerknuepfungService(ILogger<AktivitaetenVerknuepfungService> logger, IAlvedorContext ctx,
        IAktivitaetenServiceContextSql aktivitaetenServiceContextSql, IAktivitaetenService aktivitaetenService, IRechtService rechtService)
    {
        _logger = logger;
        _ctx = ctx;
        _aktivitaetenServiceContextSql = aktivitaetenServiceContextSql;
        _aktivitaetenService = aktivitaetenService;
        _rechtService = rechtService;
    }

    /// <summary>
    /// Returns the new link's key in the same "parentId|childId" form that DeleteVerknuepfungAsync
    /// rebuilds from its two ids, so a caller can delete with the same pair of ids.
    /// </summary>
    public async Task<string> AddVerknuepfungAsync(int parentId, int childId)
    {
        _logger.LogTrace("{Method} ({parentId}, {childId})", nameof(AddVerknuepfungAsync), parentId, childId);        

        await _rechtService.EnsureZugriffAsync(Recht.SETUP_WORKFLOWMANAGEMENT, RechtLevel.DATA_MANAGE);

        if(parentId == childId)
            throw new ArgumentOutOfRangeException(nameof(parentId), parentId, "Eine Aktivität kann nicht mit sich selbst verknüpft werden.");

        if(!await _ctx.WflowAktivitaeten.AnyAsync(a => a.AktivitaetenId == parentId))
            throw new AlvedorDataException($"Die angegebene Parentaktivität mit der Id {parentId} konnte nicht gefunden werden.");

        if (!await _ctx.WflowAktivitaeten.AnyAsync(a => a.AktivitaetenId == childId))
            throw new AlvedorDataException($"Die angegebene Childaktivität mit der Id {childId} konnte nicht gefunden werden.");

        // Both link lists are loaded before any change. The parent's list is used twice: for the
        // shared-neighbour check and for finding the child's current parent.
        var bestehendeVerknuepfungenVonParent = await _aktivitaetenServiceContextSql.GetVerknuepfungenPlainAsync(parentId);
        var bestehendeVerknuepfungenVonChild = await _aktivitaetenServiceContextSql.GetVerknuepfungenPlainAsync(childId);
        if (bestehendeVerknuepfungenVonChild.Any())
        {
            // Entries for the parent and the child themselves are skipped, so only third
            // activities are compared. If activity 9 appears in both the child's and the parent's
            // lists, the link is refused.
            foreach (var dtoVerknuepfungAktivitaet in bestehendeVerknuepfungenVonChild.Where(a => a.AktivitaetenId != parentId && a.AktivitaetenId != childId))
            {
                if (bestehendeVerknuepfungenVonParent.FirstOrDefault(a => a.AktivitaetenId == dtoVerknuepfungAktivitaet.AktivitaetenId) != null)
                    throw new AlvedorInvalidOperationException($"Die Aktivität mit der Id {childId} kann nicht mit der Aktivität {parentId} verknüpft werden. Beide sind bereits mit der Aktivität {dtoVerknuepfungAktivitaet.AktivitaetenId} verknüpft.");
            }
        }

        // DefaultIfEmpty(-1) makes -1 mean the child is absent from the parent's list, which lets
        // the add continue. For example, if parent 5's list holds child 7 with ParentId 3, the
        // result is 3 and the add throws; a ParentId of 0 is reported as the root case.
        int parentIdVonChild = bestehendeVerknuepfungenVonParent.Where(v => v.AktivitaetenId == childId).Select(v => v.ParentId).DefaultIfEmpty(-1).FirstOrDefault();
        if(parentIdVonChild != -1)
        {
            if(parentIdVonChild == 0)
                throw new AlvedorInvalidOperationException($"Die Aktivität mit der Id {childId} kann nicht mit der Aktivität {parentId} verknüpft werden. Sie ist die Root Aktivität.");
            else
                throw new AlvedorInvalidOperationException($"Die Aktivität mit der Id {childId} kann nicht mit der Aktivität {parentId} verknüpft werden. Sie ist bereits mit der Aktivität {parentIdVonChild} verknüpft.");                
        }

        var neueVerknuepfung = new WflowVerknuepfungen
        {
            VerknuepfungsKey = $"{parentId}|{childId}",
            ParentId = parentId,
            ChildId = childId
        };

        _ctx.WflowVerknuepfungen.Add(neueVerknuepfung);

        // The link is saved before both activities are notified. If either SaveGeaendertAsync call
        // throws, the link stays saved.
        await _ctx.SaveChangesAsync();

        // notify parent and child...
        await _aktivitaetenService.SaveGeaendertAsync(parentId);
        await _aktivitaetenService.SaveGeaendertAsync(childId);

        return neueVerknuepfung.VerknuepfungsKey;
    }

    /// <summary>
    /// The link is addressed by its key alone, so the order of the ids matters: (5, 7) and (7, 5)
    /// are different keys.
    /// </summary>
    public async Task DeleteVerknuepfungAsync(int parentId, int childId)
    {
        _logger.LogTrace("{Method} ({parentId}, {childId})", nameof(DeleteVerknuepfungAsync), parentId, childId);

        await _rechtService.EnsureZugriffAsync(Recht.SETUP_WORKFLOWMANAGEMENT, RechtLevel.DATA_MANAGE);       
      
        // Verknüpfung-Key erstellen
        string verknuepfungsKey = $"{parentId}|{childId}";

        // Prüfe, ob Verknüpfung existiert
        if (!await _ctx.WflowVerknuepfungen.AnyAsync(v => v.VerknuepfungsKey == verknuepfungsKey))
            throw new AlvedorDataException($"Die Verknüpfung mit dem Schlüssel {verknuepfungsKey} konnte nicht gefunden werden.");
        
        // Wir holen uns die vorhanden Verknüpfungen der Childaktivität
        var bestehendeVerknuepfungenVonChild = await _aktivitaetenServiceContextSql.GetVerknuepfungenPlainAsync(childId);

        // Only the first entry of the child's list is examined. If that entry is the child itself,
        // the code treats the link as the root link and refuses to delete it.
        var childIdVonParentId = bestehendeVerknuepfungenVonChild.FirstOrDefault();
        if (childIdVonParentId is not null && childIdVonParentId.AktivitaetenId == childId)
            throw new AlvedorInvalidOperationException("Die Root-Verknüpfung kann nicht gelöscht werden.");

        // If any entry names the child as its ParentId, the child still has children of its own.
        // Deleting is refused so that those children are not left unattached.
        if(bestehendeVerknuepfungenVonChild.FirstOrDefault(a => a.ParentId == childId) != null)
            throw new AlvedorInvalidOperationException($"Die Verknüpfung mit dem Schlüssel {verknuepfungsKey} kann nicht gelöscht werden. Zur Aktivität mit der Id {childId} sind noch Aktivitäten verknüpft.");

        // Verknüpfung löschen
        var dtoVerknuepfungAktivitaet = new WflowVerknuepfungen { VerknuepfungsKey = verknuepfungsKey };
        // A stub entity carrying only the key is passed to Remove, so no row is loaded before the
        // delete. EF Core issues the delete using the entity's key values when SaveChangesAsync
        // runs.
        _ctx.WflowVerknuepfungen.Remove(dtoVerknuepfungAktivitaet);
        await _ctx.SaveChangesAsync();

        // notify parent and child...
        await _aktivitaetenService.SaveGeaendertAsync(parentId);
        // As in the add path, notification happens after the delete has been saved, and a failure
        // here does not restore the link.
        await _aktivitaetenService.SaveGeaendertAsync(childId);
    }
}
