/*
 * Loads one assembly order's attachment records and returns them as DTOs. It builds an AutoMapper
 * configuration on each call and projects it into the database query, so the mapping runs inside
 * the SQL select.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal partial class MobilerMonteurService : IMobilerMonteurService
    {
        public async Task<IEnumerable<DtoMobilerMonteurAnhang>> LoadListeAnhaengeAsync(string montageauftragNr)
        {
            _logger.LogTrace("{Method} ({montageauftragNr})", nameof(LoadListeAnhaengeAsync), montageauftragNr);

            // A null Art becomes AnhangArt.Random. OneWay is true only when UebertragungsArt
            // equals 1. Because ProjectTo translates these expressions into SQL, any new member
            // mapping must stay query-translatable.
            var mapper = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<MontJournBase64Items, DtoMobilerMonteurAnhang>()
                .ForMember(a => a.Art, opt => opt.MapFrom(i => i.Art == null ? AnhangArt.Random : (AnhangArt)i.Art))
                .ForMember(a => a.Beschreibung, opt => opt.MapFrom(i => i.ItemBeschreibung))
                .ForMember(a => a.Dateiname, opt => opt.MapFrom(i => i.ItemDateiname))
                .ForMember(a => a.Dateiendung, opt => opt.MapFrom(i => i.ItemEndung))
                .ForMember(a => a.OneWay, opt => opt.MapFrom(i => i.UebertragungsArt == 1))
                .ForMember(a => a.Dokumenttyp, opt => opt.MapFrom(i => i.DokumentTyp));
            });

            return await _ctx.MontJournBase64Items
                .Where(i => i.MontJourn.Montageauftragsnummer == montageauftragNr)
                .Where(i => i.Art != (int)AnhangArt.Openable && i.Art != (int)AnhangArt.Normal)
                .ProjectTo<DtoMobilerMonteurAnhang>(mapper)
                .ToListAsync();
        }
    }
}
