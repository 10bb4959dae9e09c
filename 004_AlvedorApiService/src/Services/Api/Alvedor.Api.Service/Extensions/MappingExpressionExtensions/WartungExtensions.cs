using AutoMapper;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{
    internal static partial class WartungExtensions
    {
        public static void MapWartungIntervalle(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungAnlage, DtoAnlageIntervall>();
            mapper.CreateMap<WartungVertraegeAnlage, DtoVertrag>();
            mapper.CreateMap<WartungBlockartikel, DtoBlockartikel>();
            mapper.CreateMap<WartungIntervallVertragsPositionen, DtoIntervallVertragsposition>().ForMember(v => v.VertragNummer, opt => opt.MapFrom(v => v.Vertrag.VertragsNr));
            mapper.CreateMap<WartungIntervalleGeraete, DtoIntervalleGeraete>();
            mapper.CreateMap<WartungIntervalleInfotexte, DtoIntervallInfotext>();
            mapper.CreateMap<WartungIntervalle, DtoIntervall>()
                .ForMember(i => i.IntervallArt, opt => opt.MapFrom(i => i.IntervallArt))
                .ForMember(i => i.Termin, i => i.Ignore());
        }

        public static void MapGruppe(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungGruppenanlage, DtoGruppenanlage>()
                .ForMember(d => d.AktiverVertragVorhanden, opt => opt.MapFrom(r => r.Vertraege.IsAnyVertragAktiv()));
        }

        public static void MapRahmen(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungRahmenanlage, DtoRahmenanlage>()
                .ForMember(d => d.AktiverVertragVorhanden, opt => opt.MapFrom(r => r.Vertraege.IsAnyVertragAktiv()));
        }

        public static void MapAnlageSearch(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungAnlage, DtoSearchResultWartung>()
                .MapAnlageBase()
                .MapPhysicalAnlageBase()
                .ForMember(d => d.Art, opt => opt.MapFrom(a => Anlagenart.Physikalisch))
                .ForMember(d => d.Parent, opt => opt.MapFrom(r => r.GruppenanlageNr))
                .ForMember(d => d.AktiverVertragVorhanden, opt => opt.MapFrom(r => r.Vertraege.IsAnyVertragAktiv()))
                .ForMember(d => d.NaechsteWartungInfo, opt => opt.MapFrom(r => r.Intervalle.GetNaechsteWartungAmSortiertNachHersteller()))
                .ForMember(d => d.NaechsteWartungFaelligAm, opt => opt.MapFrom(r => r.Intervalle.GetNaechsteWartungAmSortiertNachHersteller()));
        }

        public static void MapGruppeSearch(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungGruppenanlage, DtoSearchResultWartung>()
                .MapAnlageBase()
                .MapPhysicalAnlageBase()
                .ForMember(d => d.Art, opt => opt.MapFrom(a => Anlagenart.Logisch))
                .ForMember(d => d.Parent, opt => opt.MapFrom(r => r.RahmenanlageNr))
                .ForMember(d => d.AktiverVertragVorhanden, opt => opt.MapFrom(r => r.Vertraege.IsAnyVertragAktiv()));
        }

        public static void MapRahmenSearch(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungRahmenanlage, DtoSearchResultWartung>()
                .MapAnlageBase()
                .ForMember(d => d.Art, opt => opt.MapFrom(a => Anlagenart.Rahmenanlage))
                .ForMember(d => d.AktiverVertragVorhanden, opt => opt.MapFrom(r => r.Vertraege.IsAnyVertragAktiv()));
        }

        public static IMapperConfigurationExpression MapAnlageWithLatestVertrag(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungAnlage, DtoSearchResultWartungWithLatestActiveVertrag>()
                .MapAnlageBase()
                .MapPhysicalAnlageBase()
                .ForMember(d => d.Art, opt => opt.MapFrom(a => Anlagenart.Physikalisch))
                .MapLatestVertrag<WartungAnlage, WartungVertraegeAnlage>();

            return mapper;
        }

        public static IMapperConfigurationExpression MapGruppeWithLatestVertrag(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungGruppenanlage, DtoSearchResultWartungWithLatestActiveVertrag>()
                .MapAnlageBase()
                .MapPhysicalAnlageBase()
                .ForMember(d => d.Art, opt => opt.MapFrom(a => Anlagenart.Logisch))
                .MapLatestVertrag<WartungGruppenanlage, WartungVertraegeGruppenanlage>();

            return mapper;
        }

        public static IMapperConfigurationExpression MapRahmenWithLatestVertrag(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungRahmenanlage, DtoSearchResultWartungWithLatestActiveVertrag>()
                .MapAnlageBase()
                .ForMember(d => d.Art, opt => opt.MapFrom(a => Anlagenart.Rahmenanlage))
                .MapLatestVertrag<WartungRahmenanlage, WartungVertraegeRahmenanlage>();

            return mapper;
        }
    }
}
