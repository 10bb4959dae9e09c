/*
 * Registers AutoMapper maps from address entities to address DTOs on a mapper configuration.
 * MapAdresse maps AdrAdressen to the requested DTO type, then picks the extra maps by that type's
 * name: the complete variant builds on the details variant, the main-contact and geolocation
 * variants use the generic helper, and any other type gets only salutation and place maps. The
 * ForMember helpers at the end map the three main contacts and the VAT ID, whose source member
 * names differ from the DTO's.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Allgemein;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{
    internal static class AdresseExtensions
    {
        public static void MapAdresse<T>(this IMapperConfigurationExpression mapper, bool mitHauptkontakten = false) where T : DtoAdresse
        {
            mapper.CreateMap<AdrAdressen, T>();

            // Matching uses the type's simple name, so a DTO derived from one of these types under
            // another name takes the default branch and gets only the salutation and place maps.
            switch (typeof(T).Name)
            {
                case nameof(DtoAdresseKomplett):
                    MapAdresseKomplett(mapper);
                    break;
                case nameof(DtoAdresseDetails):
                    MapAdresseDetails<DtoAdresseDetails>(mapper);
                    break;
                case nameof(DtoAdresseHauptkontakte):
                    MapAdresseInternal<DtoAdresseHauptkontakte>(mapper, mitHauptkontakten);
                    break;
                case nameof(DtoAdresseGeolocation):
                    MapAdresseInternal<DtoAdresseGeolocation>(mapper, mitHauptkontakten);
                    break;
                default:
                    MapAdresseInternal(mapper);
                    break;
            }
        }

        /// <summary>
        /// The constraint means DtoAdresseGeolocation must derive from DtoAdresseHauptkontakte for
        /// the call in MapAdresse to compile. Without mitHauptkontakten only the salutation and
        /// place maps are added.
        /// </summary>
        private static void MapAdresseInternal<T>(this IMapperConfigurationExpression mapper, bool mitHauptkontakten = false) where T : DtoAdresseHauptkontakte
        {
            MapAdresseInternal(mapper);

            if (!mitHauptkontakten)
            {
                return;
            }

            // Needed so Kontakt1 to Kontakt3 can be converted into the DtoKontakt-typed main
            // contact members.
            mapper.CreateMap<AdrKontakte, DtoKontakt>();

            // Mapping für die 3 Hauptkontakte)
            mapper.CreateMap<AdrAdressen, T>()
                .ForMember(a => a.Hauptkontakt1, opt => opt.MapFrom(z => z.Kontakt1))
                .ForMember(a => a.Hauptkontakt2, opt => opt.MapFrom(z => z.Kontakt2))
                .ForMember(a => a.Hauptkontakt3, opt => opt.MapFrom(z => z.Kontakt3));

            // As<T> makes a request for the base DtoAdresse build a T instead, so callers asking
            // for DtoAdresse receive the main contacts too.
            mapper.CreateMap<AdrAdressen, DtoAdresse>()
                .As<T>();
        }

        public static void MapAnsprechpartner(this IMapperConfigurationExpression mapper)
        {
            // IncludeAllDerived lets maps between derived contact-person types inherit this base
            // configuration.
            mapper.CreateMap<AdrAnsprechpartner, DtoAnsprechpartnerBase>().IncludeAllDerived();
        }

        private static void MapAdresseInternal(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<AdrAnreden, DtoAnrede>();
            mapper.CreateMap<AdrOrte, DtoOrt>();
        }

        /// <summary>
        /// Registers the maps for nested members first (salutations, contacts, banks, selections,
        /// and ErlGrp as department), then chains the VAT ID and main-contact redirects onto the
        /// address map.
        /// </summary>
        private static void MapAdresseDetails<TDtoAdresseDetails>(this IMapperConfigurationExpression mapper) where TDtoAdresseDetails : DtoAdresseDetails
        {
            MapAdresseInternal(mapper);

            mapper.CreateMap<AdrBriefAnreden, DtoBriefanrede>();
            mapper.CreateMap<AdrKontakte, DtoKontakt>();
            mapper.CreateMap<AdrBanken, DtoBank>();
            mapper.CreateMap<AdrSelekts, DtoSelekt>();

            mapper.CreateMap<AdrAdressen, TDtoAdresseDetails>()
                .MapUstId<AdrAdressen, TDtoAdresseDetails>()
                .MapHauptkontakte<AdrAdressen, TDtoAdresseDetails>();

            mapper.CreateMap<ErlGrp, DtoAbteilung>();
        }

        /// <summary>
        /// Reuses the details maps for DtoAdresseKomplett and adds contact persons on top.
        /// </summary>
        public static void MapAdresseKomplett(this IMapperConfigurationExpression mapper)
        {
            MapAdresseDetails<DtoAdresseKomplett>(mapper);
            mapper.CreateMap<AdrAnsprechpartner, DtoAnsprechpartner>();
        }

        public static IMappingExpression<TAdressen, TDtoAdresseDetails> MapHauptkontakte<TAdressen, TDtoAdresseDetails>(
            this IMappingExpression<TAdressen, TDtoAdresseDetails> map
        )
            where TAdressen : AdrAdressen
            where TDtoAdresseDetails : DtoAdresseDetails
        {
            return map
                .ForMember(a => a.Hauptkontakt1, opt => opt.MapFrom(a => a.Kontakt1))
                .ForMember(a => a.Hauptkontakt2, opt => opt.MapFrom(a => a.Kontakt2))
                .ForMember(a => a.Hauptkontakt3, opt => opt.MapFrom(a => a.Kontakt3));
        }

        public static IMappingExpression<TAdressen, TDtoAdresseDetails> MapUstId<TAdressen, TDtoAdresseDetails>(
            this IMappingExpression<TAdressen, TDtoAdresseDetails> map
        )
            where TAdressen : AdrAdressen
            where TDtoAdresseDetails : DtoAdresseDetails
        {
            return map.ForMember(a => a.UstId, opt => opt.MapFrom(a => a.UmsatzSteuerId));
        }
    }
}
