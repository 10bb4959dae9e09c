/*
 * Configures the AutoMapper mapping from BstLagerBuchung to DtoBaustellenlagerBuchung. It pairs
 * destination members with differently named source members and turns null numeric values into
 * fixed defaults.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Service.Dto.Baustellenlager;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{

    static class BaustellenlagerExtension
    {
       /// <summary>
       /// Returns the same expression it receives, so more configuration can be chained after this
       /// call.
       /// </summary>
       public static IMappingExpression<BstLagerBuchung, DtoBaustellenlagerBuchung> MapBuchung(this IMappingExpression<BstLagerBuchung, DtoBaustellenlagerBuchung> map)
        {
            // Every nullable amount defaults to 0 except PreisEH, which defaults to 1; a booking
            // without PreisEH therefore maps to PreisPer 1. Beleg is flattened to its BelegNr.
            return map
                .ForMember(d => d.Beleg, opt => opt.MapFrom(e => e.Beleg.BelegNr))
                .ForMember(d => d.KostenArt, opt => opt.MapFrom(e => e.KoArt))
                .ForMember(d => d.MengenEinheit, opt => opt.MapFrom(e => e.MengenEinh))
                .ForMember(d => d.Menge, opt => opt.MapFrom(e => e.Menge ?? 0))
                .ForMember(d => d.NettoMaterial, opt => opt.MapFrom(e => e.NettoMat ?? 0))
                .ForMember(d => d.NettoRohstoff, opt => opt.MapFrom(e => e.NettoRohst ?? 0))
                .ForMember(d => d.NettoPreis, opt => opt.MapFrom(e => e.NettoPreis ?? 0))
                .ForMember(d => d.BruttoPreis, opt => opt.MapFrom(e => e.BruttoPrs ?? 0 ))
                .ForMember(d => d.PreisPer, opt => opt.MapFrom(e => e.PreisEH ?? 1 ))
                .ForMember(d => d.NettopreisPerEh, opt => opt.MapFrom(e => e.NettoMatpEH ?? 0))
                .ForMember(d => d.RohstoffPerEh, opt => opt.MapFrom(e => e.NettoRohstpEH ?? 0))
                .ForMember(d => d.LagerNummer, opt => opt.MapFrom(e => e.LagerNr));
        }

    }
}
