/*
 * Searches maintenance contracts for the process search on top of VorgangSucheBase, which receives
 * the contract right, contract-number and designation selectors and a fixed lookup type.
 * BaueAbfrageAsync narrows the entity query by search terms and, optionally, to active contracts.
 * SortKriterium orders by contract number. CreateZusaetzlichesMapping adds AutoMapper rules that
 * fill the result DTO from the installation behind each contract, plus reference fields chosen by
 * the Bezugsziel.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using AutoMapper;
using Alvedor.Api.Model.Entities;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using LinqKit;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

internal partial class VorgangSucheWwv2WartungVertragService(ILogger<VorgangSucheWwv2WartungVertragService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService) : VorgangSucheBase<WartungVertraege, DtoVorgangSucheErgebnisWartungVertrag, string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Wartung_Vertrag, v => v.VertragsNr, v => v.Bezeichnung, v => v.VertragsNr, _ => LookupType.Wartungsvertrag)
{
    /// <summary>
    /// Only one lookup type is offered, matching the constant lookup selector passed to the base
    /// constructor.
    /// </summary>
    protected override LookupType[] LookupTypes { get; } = [LookupType.Wartungsvertrag];

    /// <summary>
    /// Kept as expressions rather than delegates so they can be embedded in the query tree and
    /// translated, not run in memory.
    /// </summary>
    protected override Dictionary<string, Expression<Func<WartungVertraege, string, bool>>> FilterTypes { get; } = new()
    {
        { "Globalsuche", (entity, begriff) => entity.VertragsNr.Contains(begriff) || entity.Bezeichnung.Contains(begriff) }
    };

    protected override Task<IQueryable<WartungVertraege>> BaueAbfrageAsync(IQueryable<WartungVertraege> query, DtoVorgangSucheBase suche)
    {
        // Each term adds its own Where, so every term must match, while one term may hit either
        // number or designation; terms "A" and "B" give two chained filters, and an empty term
        // list leaves the query unchanged. AsExpandable lets LinqKit inline the stored expression
        // called through Invoke.
        query = suche.Begriffe.Aggregate(query, ((final, begriff) => final.AsExpandable().Where(entity => FilterTypes["Globalsuche"].Invoke(entity, begriff))));

        // Active means no end date or an end on or after today; a contract that ended yesterday
        // drops out, one ending today stays.
        if (suche.SucheType == SucheType.Aktive)
            query = query.Where(v => v.Ende == null || v.Ende >= DateTime.Today);

        return Task.FromResult(query);
    }

    protected override Expression<Func<WartungVertraege, string>> SortKriterium => v => v.VertragsNr;

    /// <summary>
    /// Whatever Anlagenart holds decides which subtype the entity is cast to inside the mapping
    /// expression, so the cast must agree with the stored type.
    /// </summary>
    protected override void CreateZusaetzlichesMapping(IMappingExpression<WartungVertraege, DtoVorgangSucheErgebnisWartungVertrag> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
    {
        // EinzelMk and GruppenMk pick their own subtype; any other value falls through to the
        // Rahmenanlage cast.
        mappingExpression
            .ForMember(dto => dto.Rechnungsadresse, opt => opt.MapFrom(entity =>
                entity.Anlagenart == Model.Values.Wartungswesen.Anlagenart.EinzelMk
                    ? ((WartungVertraegeAnlage)entity).Anlage.AdresseRechnungKuerzel
                    : entity.Anlagenart == Model.Values.Wartungswesen.Anlagenart.GruppenMk
                        ? ((WartungVertraegeGruppenanlage)entity).Anlage.AdresseRechnungKuerzel
                        : ((WartungVertraegeRahmenanlage)entity).Anlage.AdresseRechnungKuerzel))
            .ForMember(dto => dto.EigentuemerAdresse, opt => opt.MapFrom(entity =>
                entity.Anlagenart == Model.Values.Wartungswesen.Anlagenart.EinzelMk
                    ? ((WartungVertraegeAnlage)entity).Anlage.AdresseEigentuemerKuerzel
                    : entity.Anlagenart == Model.Values.Wartungswesen.Anlagenart.GruppenMk
                        ? ((WartungVertraegeGruppenanlage)entity).Anlage.AdresseEigentuemerKuerzel
                        : ((WartungVertraegeRahmenanlage)entity).Anlage.AdresseEigentuemerKuerzel))
            .ForMember(dto => dto.Lieferadresse, opt => opt.MapFrom(entity =>
                entity.Anlagenart == Model.Values.Wartungswesen.Anlagenart.EinzelMk
                    ? ((WartungVertraegeAnlage)entity).Anlage.AdresseAnlageKuerzel
                    : entity.Anlagenart == Model.Values.Wartungswesen.Anlagenart.GruppenMk
                        ? ((WartungVertraegeGruppenanlage)entity).Anlage.AdresseAnlageKuerzel
                        : ((WartungVertraegeRahmenanlage)entity).Anlage.AdresseEigentuemerKuerzel))
            .ForMember(dto => dto.Vertragsnummer, opt => opt.MapFrom(e => e.VertragsNr))
            .ForMember(dto => dto.AnlagenBetreff, opt => opt.MapFrom(entity =>
                entity.Anlagenart == Model.Values.Wartungswesen.Anlagenart.EinzelMk
                    ? ((WartungVertraegeAnlage)entity).Anlage.Bezeichnung
                    : entity.Anlagenart == Model.Values.Wartungswesen.Anlagenart.GruppenMk
                        ? ((WartungVertraegeGruppenanlage)entity).Anlage.Bezeichnung
                        : ((WartungVertraegeRahmenanlage)entity).Anlage.Bezeichnung))
            .ForMember(dto => dto.Anlagenart, opt => opt.MapFrom(e => e.Anlagenart))
            ;

        // Bezugsziel values other than the two cases below leave Bezugsnummer and Bezugsart
        // without a mapping from this method.
        switch (bezugsziel)
        {
            // Activities refer to the contract through its installation number.
            case Bezugsziel.Aktivitaet: mappingExpression
                    .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.AnlagenNummer))
                    .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.WartungVertrag))
                ;
                break;
            // Archive references use the contract number with a different Bezugsart than
            // activities.
            case Bezugsziel.Archiv: mappingExpression
                    .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.VertragsNr))
                    .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.KundenwartungVertrag))
                ;
                break;
        }
    }
}
