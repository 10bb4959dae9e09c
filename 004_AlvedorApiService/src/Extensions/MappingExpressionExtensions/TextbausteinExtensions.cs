/*
 * Registers an AutoMapper map from stored text blocks to their DTO, using TextKey as Id, flagging
 * blocks owned by the given user, and flagging raw RTF while returning the text as plain text.
 */
namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions;

using global::AutoMapper;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Service.Dto.Textbaustein;
using Alvedor.Api.Service.Services.Contracts;

internal static class TextbausteinExtensions
{
    public static void MapTextbaustein(
        this IMapperConfigurationExpression mapper,
        string benutzerId,
        IRtfHelper rtfHelper)
    {
        // benutzerId and rtfHelper are captured when the map is configured, so each configured
        // mapper is bound to one user; IsRtfText tests the raw text before conversion.
        mapper.CreateMap<Textbausteine, DtoTextbaustein>()
            .ForMember(
                d => d.Id,
                opt => opt.MapFrom(b => b.TextKey))
            .ForMember(
                d => d.IsEigenerTextbaustein,
                opt => opt.MapFrom(b => b.BenutzerId.Equals(benutzerId)))
            .ForMember(
                d => d.IsRtfText,
                opt => opt.MapFrom(b => b.Text.StartsWith("{\\rtf")))
            .ForMember(
                d => d.Text,
                opt => opt.MapFrom(b => rtfHelper.ConvertRtfToPlainText(b.Text)));
    }
}
