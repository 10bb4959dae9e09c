/*
 * Configures an AutoMapper map from any entity derived from AnlageBase to
 * DtoAnlageListungDruckInfos, setting the department name and the twenty user fields. The local
 * functions each build one member option by pointing MapFrom at a source expression. The ForMember
 * calls at the end attach those options to the passed map, so the whole setup runs once, while the
 * mapping configuration is being built. Nothing is mapped when this method runs; AutoMapper stores
 * the expressions and uses them later for each mapped object.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{
    internal static partial class WartungExtensions
    {
        /// <summary>
        /// Extends the mapping expression returned by CreateMap, so a profile calls it on a map it
        /// has already created. The generic parameter lets one method serve every AnlageBase
        /// subtype. The constraint is what lets the lambdas reach Abteilung and the Benutzerfeld
        /// properties on TAnlageBase. The method changes conf in place and returns nothing, so
        /// callers cannot chain further calls on its result.
        /// </summary>
        internal static void MapAnlageListungExtensions<TAnlageBase>(this AutoMapper.IMappingExpression<TAnlageBase, DtoAnlageListungDruckInfos> conf) where TAnlageBase: AnlageBase
        {
            // Each local function has the shape of the option delegate that ForMember expects,
            // which is why it can be passed by name below instead of as an inline lambda.
            void MapAbteilung(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                // Flattens the related department into its Bezeichnung string, so the DTO carries
                // only the name rather than the Abteilung object itself. Because MapFrom takes an
                // expression here, AutoMapper can also translate it when the map is used for
                // queryable projection.
                opt.MapFrom(a => a.Abteilung.Bezeichnung);
            }
            // The user-field functions differ only in which property they select. Field 1 reads
            // Benutzerfeld1, field 2 reads Benutzerfeld2, and so on. Adding or renaming a field
            // means changing both its local function and its ForMember line.
            void MapBenutzerfeld1(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld1);
            }
            void MapBenutzerfeld2(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld2);
            }
            void MapBenutzerfeld3(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld3);
            }
            void MapBenutzerfeld4(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld4);
            }
            void MapBenutzerfeld5(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld5);
            }
            void MapBenutzerfeld6(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld6);
            }
            void MapBenutzerfeld7(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld7);
            }
            void MapBenutzerfeld8(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld8);
            }
            void MapBenutzerfeld9(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld9);
            }
            void MapBenutzerfeld10(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld10);
            }
            void MapBenutzerfeld11(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld11);
            }
            void MapBenutzerfeld12(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld12);
            }
            void MapBenutzerfeld13(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld13);
            }
            void MapBenutzerfeld14(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld14);
            }
            void MapBenutzerfeld15(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld15);
            }
            void MapBenutzerfeld16(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld16);
            }
            void MapBenutzerfeld17(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld17);
            }
            void MapBenutzerfeld18(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld18);
            }
            void MapBenutzerfeld19(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld19);
            }
            void MapBenutzerfeld20(AutoMapper.IMemberConfigurationExpression<TAnlageBase, DtoAnlageListungDruckInfos, string> opt)
            {
                opt.MapFrom(a => a.Benutzerfeld20);
            }

            // Ties each destination member to its option function. The lambda picks the DTO
            // property and the function supplies its source. If a pairing is left out here, that
            // member falls back to AutoMapper's default handling for the map.
            conf.ForMember(d => d.Abteilung, MapAbteilung);
            // The user fields are paired by number: destination Benutzerfeld1 takes
            // MapBenutzerfeld1, and so on up to 20.
            conf.ForMember(d => d.Benutzerfeld1, MapBenutzerfeld1);
            conf.ForMember(d => d.Benutzerfeld2, MapBenutzerfeld2);
            conf.ForMember(d => d.Benutzerfeld3, MapBenutzerfeld3);
            conf.ForMember(d => d.Benutzerfeld4, MapBenutzerfeld4);
            conf.ForMember(d => d.Benutzerfeld5, MapBenutzerfeld5);
            conf.ForMember(d => d.Benutzerfeld6, MapBenutzerfeld6);
            conf.ForMember(d => d.Benutzerfeld7, MapBenutzerfeld7);
            conf.ForMember(d => d.Benutzerfeld8, MapBenutzerfeld8);
            conf.ForMember(d => d.Benutzerfeld9, MapBenutzerfeld9);
            conf.ForMember(d => d.Benutzerfeld10, MapBenutzerfeld10);
            conf.ForMember(d => d.Benutzerfeld11, MapBenutzerfeld11);
            conf.ForMember(d => d.Benutzerfeld12, MapBenutzerfeld12);
            conf.ForMember(d => d.Benutzerfeld13, MapBenutzerfeld13);
            conf.ForMember(d => d.Benutzerfeld14, MapBenutzerfeld14);
            conf.ForMember(d => d.Benutzerfeld15, MapBenutzerfeld15);
            conf.ForMember(d => d.Benutzerfeld16, MapBenutzerfeld16);
            conf.ForMember(d => d.Benutzerfeld17, MapBenutzerfeld17);
            conf.ForMember(d => d.Benutzerfeld18, MapBenutzerfeld18);
            conf.ForMember(d => d.Benutzerfeld19, MapBenutzerfeld19);
            // The last pairing finishes the setup; nothing is returned because conf already holds
            // every member rule.
            conf.ForMember(d => d.Benutzerfeld20, MapBenutzerfeld20);
        }
    }
}
