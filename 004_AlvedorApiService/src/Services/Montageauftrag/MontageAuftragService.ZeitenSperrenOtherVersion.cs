/*
 * Marks the recorded times of one Montageauftrag as locked by stamping its positions, then starts
 * a sync. GaltedexZeitenSperren loads the order, collects its positions that have hours, writes
 * the current time into GaltedexSperren on each through UpdateMontageauftragspositionenAsync, and
 * calls the sync only after that save succeeds.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Contracts.Montageauftrag;
using Alvedor.Api.Model.Entities.Montageauftrag;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Values.Allgemein;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Model.Values.Position;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Dto.Attachments;
using Alvedor.Api.Service.Dto.Document;
using Alvedor.Api.Service.Dto.Geraet;
using Alvedor.Api.Service.Dto.Mail;
using Alvedor.Api.Service.Dto.MontageauftragPositionMaterial;
using Alvedor.Api.Service.Dto.Regie;
using Alvedor.Api.Service.Dto.RWGeraet;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Service.Services.Attachment.Contracts;
using Alvedor.Api.Service.Services.Authentication.Contracts;
using Alvedor.Api.Service.Services.Datanorm;
using Alvedor.Api.Service.Services.DokumentenVerwaltung.Contracts;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Service.Services.MontageauftragPositionLohn.Contracts;
using Alvedor.Api.Service.Services.MontageauftragPositionMaterial.Contracts;
using Alvedor.Api.Service.Services.MontageauftragPositionText.Contracts;
using Alvedor.Api.Service.Services.MontageauftragPositionZeit.Contracts;
using Alvedor.Api.Service.Services.MyFileUpload.Contracts;
using Alvedor.Api.Service.Services.Position.Contracts;
using Alvedor.Api.Service.Services.Regie.Contracts;
using Alvedor.Api.Shared.Extensions;
using Alvedor.Shared.Constants;
using LinqKit;
using GeraeteOrtValue = Alvedor.Api.Model.Values.Geraet.GeraeteOrtValue;

namespace Alvedor.Api.Service.Services.Montageauftrag;

internal partial class MontageAuftragService : IMontageAuftragService
{
    /// <summary>
    /// Returns false if the save fails; otherwise returns whatever the sync returns, so true means
    /// both steps succeeded.
    /// </summary>
    public async Task<bool> GaltedexZeitenSperren(string montageauftragVorgangsnummer, Vorgangsart vorgangsart)
    {
        var montageauftrag = await this.BasisabfrageMontageauftrag(montageauftragVorgangsnummer, vorgangsart)
            .SingleOrAzubisMetaException();
        // Positions with Stunden of zero or below are left out and never stamped. The rest are
        // narrowed to the loaded order and kept only if NurPublishbare lets them through.
        var alleMontageauftragszeiten = await this._montageauftragFilterService.Query()
            .Where(ma => ma.Stunden > 0)
            .GleicherMontageauftrag( montageauftrag)
            .ToMontageauftragKompletts()
            .NurPublishbare()
            .ToListAsync();
        // DateTime.Now is read each time the callback runs, in local time, so stamps on different
        // positions can differ slightly.
        var saveResult = await UpdateMontageauftragspositionenAsync(alleMontageauftragszeiten,
            m => { m.GaltedexSperren = DateTime.Now; }
        );
        // Returning here skips the sync, so it never runs after a failed save.
        if (!saveResult)
            return false;
        return await this._montageauftragVersandprozedurService.GaltedexZeitenSyncAsync();
    }
}
