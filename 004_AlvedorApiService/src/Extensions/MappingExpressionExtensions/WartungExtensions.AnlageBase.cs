/*
 * AutoMapper extension methods that tell a mapping from maintenance plant entities to
 * search-result DTOs to skip address, editor and location members. The two-type-argument overloads
 * work for any DTO derived from DtoSearchResultWartungBase, and the overloads fixed to
 * DtoSearchResultWartung call them first and then skip more members. Each returns the expression
 * it was given, so calls chain inside a mapping profile.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{
    internal static partial class WartungExtensions
    {
        /// <summary>
        /// Skipped members are not filled by AutoMapper, and configuration validation no longer
        /// reports them as unmapped.
        /// </summary>
        public static IMappingExpression<TAnlageBase, TDtoSearchResultWartungBase> MapAnlageBase<TAnlageBase, TDtoSearchResultWartungBase>(this IMappingExpression<TAnlageBase, TDtoSearchResultWartungBase> map)
            where TAnlageBase : AnlageBase
            where TDtoSearchResultWartungBase : DtoSearchResultWartungBase
        {

            return map.ForMember(d => d.AdresseEigentuemer, opt => opt.Ignore())
                       .ForMember(d => d.AdresseRechnung, opt => opt.Ignore())
                       ;
        }

        /// <summary>
        /// Apply this overload, not the generic one, when the destination is DtoSearchResultWartung
        /// so that Hauptmonteur is skipped as well.
        /// </summary>
        public static IMappingExpression<TAnlageBase, DtoSearchResultWartung> MapAnlageBase<TAnlageBase>(this IMappingExpression<TAnlageBase, DtoSearchResultWartung> map)
            where TAnlageBase : AnlageBase
        {

            // The explicit type arguments bind this call to the generic-destination overload;
            // without them, overload resolution would pick this more specific method again and
            // recurse.
            return MapAnlageBase<TAnlageBase, DtoSearchResultWartung>(map)
                   .ForMember(d => d.Hauptmonteur, opt => opt.Ignore())
                   ;
        }

        /// <summary>
        /// Constrained to PhysicalAnlageBase so it can be chained after MapAnlageBase for plants
        /// that carry these extra addresses.
        /// </summary>
        public static IMappingExpression<TPhysicalAnlageBase, TDtoSearchResultWartungBase> MapPhysicalAnlageBase<TPhysicalAnlageBase, TDtoSearchResultWartungBase>(
            this IMappingExpression<TPhysicalAnlageBase, TDtoSearchResultWartungBase> map)
            where TPhysicalAnlageBase : PhysicalAnlageBase
            where TDtoSearchResultWartungBase : DtoSearchResultWartungBase
        {

            return map.ForMember(d => d.AdresseAnlage, opt => opt.Ignore())
                       .ForMember(d => d.AdresseMieter, opt => opt.Ignore())
                       .ForMember(d => d.AdresseHausmeister, opt => opt.Ignore())
                       .ForMember(d => d.AdresseHausverwaltung, opt => opt.Ignore())
                       .ForMember(d => d.AdressePaechter, opt => opt.Ignore())
                       ;
        }

        public static IMappingExpression<TPhysicalAnlageBase, DtoSearchResultWartung> MapPhysicalAnlageBase<TPhysicalAnlageBase>(
            this IMappingExpression<TPhysicalAnlageBase, DtoSearchResultWartung> map)
            where TPhysicalAnlageBase : PhysicalAnlageBase
        {

            // Builds on the physical base ignores, so both address sets stay skipped before the
            // DTO-specific members are added.
            return MapPhysicalAnlageBase<TPhysicalAnlageBase, DtoSearchResultWartung>(map)
                   
                   .ForMember(d => d.AdresseLeistungsempfaenger, opt => opt.Ignore())
                   .ForMember(d => d.LetzteAenderungAm, opt => opt.Ignore())
                   .ForMember(d => d.LetzteAenderungDurch, opt => opt.Ignore())
                   .ForMember(d => d.AnlagenStrasse, opt => opt.Ignore())
                   .ForMember(d => d.AnlagenPlz, opt => opt.Ignore())
                   .ForMember(d => d.AnlagenOrt, opt => opt.Ignore())
                   ;
        }
        
    }
}
