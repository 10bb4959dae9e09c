/*
 * Registers an AutoMapper map from the order entity to the order DTO. Fields whose names differ
 * are paired explicitly, and the remaining members are matched by AutoMapper's name convention.
 */
using AutoMapper;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.LieferscheinApp;
using DtoBestellungEntity = Alvedor.Api.Model.Entities.Bestelldaten.Bestellung;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{
    internal static class BestellungExtensions
    {
        /// <summary>
        /// Must run while the mapper configuration is being built, before any mapping of these
        /// types.
        /// </summary>
        public static void MapBestellung(this IMapperConfigurationExpression mapper)
        {

            // The three address objects are ignored, so this map fills only their short codes and
            // leaves the objects at their defaults.
            mapper.CreateMap<DtoBestellungEntity, DtoBestellung>()
            .ForMember(d => d.LieferantKuerzel, opt => opt.MapFrom(b => b.BestellAdr))
            .ForMember(d => d.KommissionKuerzel, opt => opt.MapFrom(b => b.KomAdr))
            .ForMember(d => d.LieferadresseKuerzel, opt => opt.MapFrom(b => b.LieferAdr))
            .ForMember(d => d.VorgangsNummer, opt => opt.MapFrom(b => b.VorgangsNr))
            .ForMember(d => d.Art, opt => opt.MapFrom(b => b.BestellArt))
            .ForMember(d => d.InfoUserBeiVerbuchung, opt => opt.MapFrom(b => b.Info2WFlow))
            .ForMember(d => d.Sachbearbeiter, opt => opt.MapFrom(b => b.SachBearb))
            .ForMember(d => d.Beschreibung, opt => opt.MapFrom(b => b.Bezeichnung))
            .ForMember(d => d.Lieferant, opt => opt.Ignore())
            .ForMember(d => d.Kommission, opt => opt.Ignore())
            .ForMember(d => d.Lieferadresse, opt => opt.Ignore());
        }
    }
}
