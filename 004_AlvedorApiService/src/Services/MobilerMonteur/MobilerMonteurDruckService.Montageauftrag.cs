/*
 * Loads one Montageauftrag by its number and turns it into print DTOs. The order and its working
 * hours are projected from the database, and position prices are hidden unless the caller's right
 * on purchase prices reaches read level. Customer and fitter signature images are decoded from
 * stored Base64. Patch steps then fill in addresses, fitter name and timestamps, plus maintenance
 * data for Wartung orders, all on the same DTO instance.
 */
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
    /// <summary>
    /// Throws AlvedorDataException for a null or empty number and for a number that matches no
    /// order, so callers never receive an empty result.
    /// </summary>
    public async Task<IEnumerable<DtoMontageauftrag>> LoadMontageauftragAsync(string montageauftragNr)
    {
        Logger.LogTrace("{Method} ({montageauftragNr})", nameof(LoadMontageauftragAsync), montageauftragNr);

        if (string.IsNullOrEmpty(montageauftragNr))
        {
            throw new AlvedorDataException("Es wurde keine Montageauftrags-Nummer uebergeben.");
        }

        var recht = await _rechtService.LoadRechtByIdAsync(Recht.Monteurbestellungen_Einkaufspreise);

        // Any level from Lesen upward shows prices; lower levels make the map emit 0 for both
        // price fields.
        var nettopreisAnzeigen = recht.Level >= RechtLevel.Lesen;

        // The mapper configuration is built per call because its price mappings capture the local
        // nettopreisAnzeigen. For example, with the right, PosEP 12.5 maps to 12.5m; without it,
        // the result is 0m. A null PosEP gives 0m in both cases.
        var mapperConfig = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.CreateMap<MontJournPos, DtoPosition>()
                // Preise nur mit dem Recht auf Einkaufspreise (DtoPosition: Einzelpreis/Gesamtpreis)
                .ForMember(dto => dto.Einzelpreis, opt => opt.MapFrom(e => nettopreisAnzeigen ? (decimal)(e.PosEP ?? 0d) : 0m))
                .ForMember(dto => dto.Gesamtpreis, opt => opt.MapFrom(e => nettopreisAnzeigen ? (decimal)(e.PosGP ?? 0d) : 0m))
                .ForMember(dto => dto.Titel, opt => opt.MapFrom(e => e.PosTitel))
                .ForMember(dto => dto.Positionsnummer, opt => opt.MapFrom(e => e.PosNr))
                .ForMember(dto => dto.Unterpositionsnummer, opt => opt.MapFrom(e => e.PosUNr))
                .ForMember(dto => dto.Artikelnummer, opt => opt.MapFrom(e => e.PosArtNr))
                .ForMember(dto => dto.Kurztext1, opt => opt.MapFrom(e => e.PosText1))
                .ForMember(dto => dto.Kurztext2, opt => opt.MapFrom(e => e.PosText2))
                .ForMember(dto => dto.Infotext, opt => opt.MapFrom(e => e.PosInfo))
                .ForMember(dto => dto.Langtext, opt => opt.MapFrom(e => e.PosLText))
                .ForMember(dto => dto.Menge, opt => opt.MapFrom(e => (decimal)(e.PosMenge ?? 0d)))
                .ForMember(dto => dto.Einheit, opt => opt.MapFrom(e => e.PosEinh))
                .ForMember(dto => dto.NichtDrucken, opt => opt.MapFrom(e => e.UPosDrucken == false));
        });
        // If several orders share the number, only the first row returned is used.
        var montageAuftrag = await _ctx.MontJourn
                                       .Where(m => m.Montageauftragsnummer == montageauftragNr)
                                       .ProjectTo<DtoMontageauftrag>(mapperConfig)
                                       .FirstOrDefaultAsync()
                           ?? throw new AlvedorDataException($"Der angeforderte Montageauftrag \"{montageauftragNr}\" existiert nicht.");

        // Working hours are queried separately, through the navigation to their order, and replace
        // whatever the projection left in Arbeitszeiten.
        montageAuftrag.Arbeitszeiten = await _ctx.MontJournMonteureStunden
                                                 .Where(m => m.MontJourn.Montageauftragsnummer == montageauftragNr)
                                                 .ProjectTo<DtoArbeitszeit>(mapperConfig)
                                                 .ToListAsync();

        // Each signature costs its own query. When no attachment of that kind exists, the property
        // stays null.
        montageAuftrag.UnterschriftKunde = await LoadUnterschriftAsync(montageauftragNr, AnhangArt.Kunde);
        montageAuftrag.UnterschriftMonteur = await LoadUnterschriftAsync(montageauftragNr, AnhangArt.Monteur);

        await PatchAdressenAsync(montageAuftrag);
        await PatchMonteurNameAsync(montageAuftrag);
        await PatchZeitstempelAsync(montageAuftrag);

        // Only Wartung orders get the extra maintenance lookup.
        if (montageAuftrag.VorgangsArt == Vorgangsart.Wartung)
        {
            await PatchWartungsInformationAsync(montageAuftrag);
        }

        // The one-element list serves the enumerable return type.
        return new List<DtoMontageauftrag> { montageAuftrag };
    }

    /// <summary>
    /// Returns null when the matching Base64 item is missing or empty. Malformed Base64 makes
    /// Convert.FromBase64String throw FormatException.
    /// </summary>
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

        // The MemoryStream is not disposed here: GDI+ requires the source stream to stay open for
        // the lifetime of an Image created by FromStream.
        var stream = new MemoryStream(Convert.FromBase64String(data));
        return Image.FromStream(stream);
    }
}
