/*
 * Registers AutoMapper maps from the maintenance entities to their DTOs for devices, device masks
 * and contracts. The contract maps compute ResolvedStatus through ResolveVertragStatus and derive
 * AngebotAbgelehnt from Status while mapping. The three contract subclasses reuse that base
 * configuration through IncludeBase.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions;

internal static partial class WartungExtensions
{
    public static void MapWartungGeraete(this IMapperConfigurationExpression mapper)
    {
        // AnlagenNummer comes from the device's Ebene; AutoMapper MapFrom expressions null-check
        // the member chain, so a missing Ebene yields null.
        mapper.CreateMap<WartungGeraete, DtoGeraet>()
            .ForMember(d => d.AnlagenNummer, opt => opt.MapFrom(d => d.Ebene.AnlagenNummer));

        mapper.CreateMap<WartungGeraeteArtikel, DtoGeraetArtikel>();
        mapper.CreateMap<WartungGeraeteEbenen, DtoGeraetEbene>();
        mapper.CreateMap<WartungGeraeteGruppen, DtoGeraetGruppe>();
    }

    public static void MapWartungGeraeteMasken(this IMapperConfigurationExpression mapper)
    {
        mapper.CreateMap<WartungGeraeteMasken, DtoGeraetMaske>();
        mapper.CreateMap<WartungGeraeteMaskenArtikel, DtoGeraetMaskenArtikel>();
    }

    public static IMappingExpression<WartungVertraege, DtoVertragBase> MapWartungVertraegeBaseAnlagearten(
        this IMapperConfigurationExpression mapper)
    {
        var mapping = mapper.CreateMap<WartungVertraege, DtoVertragBase>()
            .ForMember(d => d.ResolvedStatus, opt => opt.MapFrom(r => ResolveVertragStatus(r)))
            .ForMember(d => d.AngebotAbgelehnt, opt => opt.MapFrom(r => r.Status == VertragStatusArt.AngebotAbgelehnt));

        // Each subclass map takes over the base map's member rules via IncludeBase, and
        // IncludeAllDerived applies it to further subclasses mapped to DtoVertragBase.
        mapper.CreateMap<WartungVertraegeAnlage, DtoVertragBase>()
            .IncludeAllDerived()
            .IncludeBase<WartungVertraege, DtoVertragBase>();

        mapper.CreateMap<WartungVertraegeGruppenanlage, DtoVertragBase>()
            .IncludeAllDerived()
            .IncludeBase<WartungVertraege, DtoVertragBase>();

        mapper.CreateMap<WartungVertraegeRahmenanlage, DtoVertragBase>()
            .IncludeAllDerived()
            .IncludeBase<WartungVertraege, DtoVertragBase>();

        return mapping;
    }

    public static IMappingExpression<WartungVertraege, DtoVertrag> MapWartungVertraegeAnlagearten(this IMapperConfigurationExpression mapper)
    {
        // Registers the base and subclass maps first; the DtoVertrag map then inherits the base
        // rules.
        mapper.MapWartungVertraegeBaseAnlagearten();

        return mapper.MapWartungVertraege().IncludeBase<WartungVertraege, DtoVertragBase>();
    }

    public static IMappingExpression<WartungVertraege, DtoVertrag> MapWartungVertraege(this IMapperConfigurationExpression mapper)
    {
        // Repeats the status rules of the base map, so this map gives the same ResolvedStatus and
        // AngebotAbgelehnt when it is used without MapWartungVertraegeAnlagearten; Rechnungszyklus
        // is renamed to RechnungszyklusInMonaten.
        return mapper.CreateMap<WartungVertraege, DtoVertrag>()
            .ForMember(v => v.RechnungszyklusInMonaten, opt => opt.MapFrom(e => e.Rechnungszyklus))
            .ForMember(d => d.ResolvedStatus, opt => opt.MapFrom(e => ResolveVertragStatus(e)))
            .ForMember(d => d.AngebotAbgelehnt, opt => opt.MapFrom(r => r.Status == VertragStatusArt.AngebotAbgelehnt));
    }
}
