/*
 * Registers an AutoMapper map from a category directory entry for text blocks to its DTO, pairing
 * members whose names differ.
 */
namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions;

using global::AutoMapper;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Service.Dto.Textbaustein;

internal static class TextbausteinVerzeichnisExtensions
{
    public static void MapTextbausteinVerzeichnis(this IMapperConfigurationExpression mapper)
    {
        // Other members are left to AutoMapper's name-matching convention; these three entity
        // members have different names from their DTO targets.
        mapper.CreateMap<KategorienVerzeichnisStrukturTextbausteine, DtoTextbausteinVerzeichnis>()
            .ForMember(
                d => d.Id,
                opt => opt.MapFrom(v => v.IdVz))
            .ForMember(
                d => d.KategorieKeyGesamt,
                opt => opt.MapFrom(v => v.KategorieKeyGes))
            .ForMember(
                d => d.KategorieBezeichnung,
                opt => opt.MapFrom(v => v.KategorieBez));
    }
}
