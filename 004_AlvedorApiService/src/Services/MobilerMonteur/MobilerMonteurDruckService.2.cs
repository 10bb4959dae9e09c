using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Druck;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Recht = Alvedor.Api.Shared.Dto.Recht.Recht;

namespace Alvedor.Api.Service.Services.MobilerMonteur;

internal partial class MobilerMonteurDruckService : DruckService, IMobilerMonteurDruckService
{
    public async Task<IEnumerable<DtoMontageauftrag>> LoadMontageauftragAsync(string montageauftragNr)
    {
        Logger.LogTrace("{Method} ({montageauftragNr})", nameof(LoadMontageauftragAsync), montageauftragNr);

        if (string.IsNullOrEmpty(montageauftragNr))
        {
            throw new AlvedorDataException("Es wurde keine Montageauftrags-Nummer uebergeben.");
        }

        var recht = await _rechtService.LoadRechtByIdAsync(Recht.Monteurbestellungen_Einkaufspreise);

        var nettopreisAnzeigen = (int)recht.Level >= 10;

        var mapperConfig = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.CreateMap<MontJournPos, DtoPosition>()
                .ForMember(dto => dto.NetPrice, opt => opt.MapFrom(e => nettopreisAnzeigen ? (decimal?)e.PosEP : (decimal?)default(decimal)))
                .ForMember(dto => dto.NetBrashPrice, opt => opt.MapFrom(e => nettopreisAnzeigen ? (decimal?)e.PosGP : (decimal?)default(decimal)));
        });
        var montageAuftrag = await _ctx.MontJourn
                                       .Where(m => m.Montageauftragsnummer == montageauftragNr)
                                       .ProjectTo<DtoMontageauftrag>(mapperConfig)
                                       .FirstOrDefaultAsync()
                           ?? throw new AlvedorDataException($"Der angeforderte Montageauftrag \"{montageauftragNr}\" existiert nicht.");

        montageAuftrag.Arbeitszeiten = await _ctx.MontJournMonteureStunden
                                                 .Where(m => m.MontJourn.Montageauftragsnummer == montageauftragNr)
                                                 .ProjectTo<DtoArbeitszeit>(mapperConfig)
                                                 .ToListAsync();

        montageAuftrag.UnterschriftKunde = await LoadUnterschriftAsync(montageauftragNr, AnhangArt.Kunde);
        montageAuftrag.UnterschriftMonteur = await LoadUnterschriftAsync(montageauftragNr, AnhangArt.Monteur);

        await PatchAdressenAsync(montageAuftrag);
        await PatchMonteurNameAsync(montageAuftrag);
        await PatchZeitstempelAsync(montageAuftrag);

        if (montageAuftrag.VorgangsArt == Vorgangsart.Wartung)
        {
            await PatchWartungsInformationAsync(montageAuftrag);
        }

        return new List<DtoMontageauftrag> { montageAuftrag };
    }

    private async Task<Image?> LoadUnterschriftAsync(string montageauftragNr, AnhangArt anhangArt)
    {
        Logger.LogTrace("{Method} ({montageauftragNr}, {anhangArt})", nameof(LoadUnterschriftAsync),
            montageauftragNr, anhangArt);

        var data = await _ctx.MontJournBase64Items
                             .Where(m => m.MontJourn.Montageauftragsnummer == montageauftragNr)
                             .Where(m => m.Art == (int?)anhangArt)
                             .Select(m => m.ItemBase64)
                             .FirstOrDefaultAsync();

        if (string.IsNullOrEmpty(data))
        {
            return default;
        }

        using var stream = new MemoryStream(Convert.FromBase64String(data));
        return Image.FromStream(stream);
    }
}
