/*
 * Searches order line items (BestellPos) through a generic search base, which is given a
 * permission, selectors for key, text and number, and a fixed lookup type. This class adds named
 * filters, a query builder that narrows results by free-text terms and optionally to orders that
 * are not closed, a sort key, and extra mapping rules into the result DTO that depend on the
 * target context.
 */
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Logging;
using AutoMapper;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Values.Bestelldaten;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Extensions;
using System.Linq.Expressions;
using LinqKit;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

internal class VorgangSucheBestellungPositionService(ILogger<VorgangSucheBestellungPositionService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService) : VorgangSucheBase<BestellPos, DtoVorgangSucheErgebnisBestellungPosition, string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.BestellPositionen_Allgemein, p => p.BestellNr, p => p.ArtText1, p => p.BestellNr, _ => LookupType.BestellungPosition)
{
    protected override LookupType[] LookupTypes { get; } = [LookupType.BestellungPosition];

    /// <summary>
    /// Filter names map to predicates on the entity and the given value; "Artikelbezeichnung"
    /// matches when either article text contains the value.
    /// </summary>
    protected override Dictionary<string, Expression<Func<BestellPos, string, bool>>> FilterTypes { get; } = new()
    {
        { "ArtNr", (entity, value) => entity.ArtNr.Contains(value) },
        { "Artikelbezeichnung", (entity, value) => entity.ArtText1.Contains(value) || entity.ArtText2.Contains(value) },
    };

    protected override async Task<IQueryable<BestellPos>> BaueAbfrageAsync(IQueryable<BestellPos> query, DtoVorgangSucheBase suche)
    {
        // Aggregate chains one Where per term, so every term must match at least one field. For
        // example, with terms "A" and "B", a position is kept only if some field contains "A" and
        // some field contains "B". An empty term list leaves the query unchanged.
        query = suche.Begriffe
            .Aggregate(query, (current, term) => current.Where(b =>
                b.BestellNr.Contains(term) ||
                b.Lieferungen.Any(l => l.LSNr.Contains(term)) ||
                b.Lieferungen.Any(l => l.RechNr.Contains(term)) ||
                b.ArtText1.Contains(term) ||
                b.ArtText2.Contains(term) ||
                b.ArtNr.Contains(term)));

        // Only the Aktive search type restricts by order state, keeping positions whose order
        // progress compares below Geschlossen.
        if (suche.SucheType == SucheType.Aktive)
            query = query.Where(b => b.Bestellung.BestellFortschritt < BestellFortschritt.Geschlossen);
        return query;
    }

    protected override Expression<Func<BestellPos, string>> SortKriterium => (p) => p.BestKey;

    protected override void CreateZusaetzlichesMapping(IMappingExpression<BestellPos, DtoVorgangSucheErgebnisBestellungPosition> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
    {
        // Katalog and Auftragsnummer are mapped for every target context.
        mappingExpression
            .ForMember(a => a.Katalog, opt => opt.MapFrom(e => e.ArtKat))
            .ForMember(a => a.Auftragsnummer, opt => opt.MapFrom(e => e.ProjNr));
        // Bezugsziel values other than these two cases add no Bezugsnummer or Bezugsart mapping.
        switch (bezugsziel)
        {
            case Bezugsziel.Aktivitaet:
                mappingExpression
                    .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.BestellNr))
                    .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => (Alvedor.Api.Model.Values.Archiv.Bezugsart)4));
                break;
            case Bezugsziel.Archiv:
                mappingExpression
                    .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.BestellNr))
                    .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => (Alvedor.Api.Model.Values.Archiv.Bezugsart)(-180)));
                break;
        }
    }
}
