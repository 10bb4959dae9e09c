using AutoMapper;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Queries.Vorgang.Artikel;
using Alvedor.Api.Model.Values.Bestelldaten;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Extensions;
using System.Linq.Expressions;
using ExpressionExtensions = Alvedor.Api.Service.Extensions.ExpressionExtensions;
using LinqKit;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

internal class VorgangSucheBestellungPositionService : VorgangSucheBase<BestellPos, DtoVorgangSucheErgebnisBestellungPosition, string>
{
    protected override LookupType[] LookupTypes { get; } = [LookupType.BestellNr, LookupType.KatalogNummer, LookupType.LieferscheinNr, LookupType.RechnungsNr];

    protected override Dictionary<string, Expression<Func<BestellPos, string, bool>>> FilterTypes { get; } = new()
    {
        { "ArtNr", (entity, value) => entity.ArtNr.Contains(value) },
        { "Artikelbezeichnung", (entity, value) => entity.ArtText1.Contains(value) || entity.ArtText2.Contains(value) },
    };

    protected override async Task<IQueryable<BestellPos>> BaueAbfrageAsync(IQueryable<BestellPos> query, DtoVorgangSucheBase suche)
    {
        query = suche.Begriffe
            .Aggregate(query, (current, term) => current.Where(b =>
                b.BestellNr.Contains(term) ||
                b.Lieferungen.Any(l => l.LSNr.Contains(term)) ||
                b.Lieferungen.Any(l => l.RechNr.Contains(term)) ||
                b.ArtText1.Contains(term) ||
                b.ArtText2.Contains(term) ||
                b.ArtNr.Contains(term)));

        if (suche.SucheType == SucheType.Aktive)
            query = query.Where(b => b.Bestellung.BestellFortschritt < BestellFortschritt.Geschlossen);
        return query;
    }

    protected override Expression<Func<BestellPos, string>> SortKriterium => (p) => p.BestKey;

    protected override void CreateZusaetzlichesMapping(IMappingExpression<BestellPos, DtoVorgangSucheErgebnisBestellungPosition> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
    {
        mappingExpression
            .ForMember(a => a.Katalog, opt => opt.MapFrom(e => e.ArtKat))
            .ForMember(a => a.Auftragsnummer, opt => opt.MapFrom(e => e.ProjNr));
        switch (bezugsziel)
        {
            case Bezugsziel.Aktivitaet:
                mappingExpression
                    .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.BestellNr))
                    .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => 4));
                break;
            case Bezugsziel.Archiv:
                mappingExpression
                    .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.BestellNr))
                    .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => -180));
                break;
        }
    }
}
