/*
 * Searches maintenance order positions (RegiePos) and maps them to result DTOs by supplying the
 * position-specific hooks of the generic special-search base. The constructor passes the required
 * right and two selectors that read Anlagenart and Anlagennummer from the order cast to
 * RegieWartung. BaueAbfrageAsync first splits positions by order origin according to the lookup
 * type, then narrows by the search terms. GetFilterTypesAsync adds a named field filter, and
 * CreateZusaetzlichesMapping fills the position text fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;
using Alvedor.Api.Service.Enums.Wartungswesen.Spezialsuche;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen.SpezialSuche;

internal class
    WartungSpezialSucheAuftragsposition : WartungSpezialSucheBase<RegiePos, DtoSpezialSucheErgebnisAuftragsposition>
{
    /// <summary>
    /// Only Auftragspositionen is tested explicitly; every other lookup type, including
    /// Vertragspositionen, takes the contract branch here and in BaueAbfrageAsync.
    /// </summary>
    protected override LookupType[] LookupTypes { get; } = { LookupType.Auftragspositionen, LookupType.Vertragspositionen };

    public WartungSpezialSucheAuftragsposition(ILogger<WartungSpezialSucheAuftragsposition> logger, IAlvedorContext ctx,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IRechtService rechtService)
        : base(logger, ctx, mapperConfigurationFactory, rechtService, Recht.Wartung___Spezialsuche_anzeigen,
            r => ((RegieWartung)r.Regieauftrag).Anlagenart, r => ((RegieWartung)r.Regieauftrag).Anlagennummer)
    {
    }

    protected override string BaueAlternativerKategorieName(DtoSpezialsuche suche)
    {
        if (suche.LookupType != LookupType.Auftragspositionen)
            return "Vertragspositonen";
        return "Auftragspositionen";
    }

    protected override void CreateZusaetzlichesMapping(
        IMappingExpression<RegiePos, DtoSpezialSucheErgebnisAuftragsposition> mappingExpression)
    {
        mappingExpression
            .ForMember(r => r.Artikelnummer, opt => opt.MapFrom(p => p.PosArtNr))
            .ForMember(r => r.Kurztext1, opt => opt.MapFrom(p => p.PosText1))
            .ForMember(r => r.Kurztext2, opt => opt.MapFrom(p => p.PosText2))
            .ForMember(r => r.Langtext, opt => opt.MapFrom(p => p.PosLText255));
    }

    protected override Task<Dictionary<string, Expression<Func<RegiePos, string, bool>>>> GetFilterTypesAsync()
    {
        // Filter key "pfkt" keeps positions whose PosFunktionsText starts with the supplied value.
        var expressions = new Dictionary<string, Expression<Func<RegiePos, string, bool>>>
        {
            { "pfkt", (r, s) => r.PosFunktionsText.StartsWith(s) },
        };
        return Task.FromResult(expressions);
    }

    protected override IQueryable<RegiePos> BaueAbfrageAsync(IQueryable<RegiePos> query, DtoSpezialsuche suche)
    {
        // Both branches require a maintenance order. Contract positions come from orders with
        // Herkunft Ausführung, and order positions come from all other origins.
        if (suche.LookupType != LookupType.Auftragspositionen)
            query = query.Where(p =>
                p.Regieauftrag.Wartung && ((RegieWartung)p.Regieauftrag).Herkunft == Herkunft.Ausführung);
        else
            query = query.Where(p =>
                p.Regieauftrag.Wartung && ((RegieWartung)p.Regieauftrag).Herkunft != Herkunft.Ausführung);

        // Each term adds its own Where, so every term must match as a prefix of at least one of
        // the six fields. For example, terms "A1" and "Pumpe" keep a position only if some field
        // starts with "A1" and some field starts with "Pumpe". With no terms, the origin-filtered
        // query is returned unchanged.
        return suche.Begriffe.Aggregate(query, (current, term) => current.Where(p =>
            ((RegieWartung)p.Regieauftrag).Anlagennummer.StartsWith(term) || p.Regieauftrag.ProjNr.StartsWith(term) ||
            p.PosArtNr.StartsWith(term) ||
            p.PosText1.StartsWith(term) || p.PosText2.StartsWith(term) || p.PosLText255.StartsWith(term)));
    }
}
