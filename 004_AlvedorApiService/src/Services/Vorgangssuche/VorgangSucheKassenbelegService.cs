/*
 * Searches cash receipts (Kassenbelege) for the shared process search. The base class gets the
 * entity, the result DTO, the int key, the Kassenbuch_Aufruf right and lambdas built from BelegNr
 * and Betreff. This subclass adds the lookup type, the named filters, the extra archive mapping,
 * the free-text query and the sort order. Both the free text and the filters look into the receipt
 * and into its Buchungen, so a receipt matches when any one of its bookings matches.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using AutoMapper;
using Alvedor.Api.Model.Entities.Barverkauf;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using LinqKit;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

internal class VorgangSucheKassenbelegService(ILogger<VorgangSucheKassenbelegService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService)
    : VorgangSucheBase<KbuBelege, DtoVorgangSucheErgebnisKassenbeleg, int>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Kassenbuch_Aufruf, k => k.BelegNr.ToString(), k => k.Betreff, k => k.BelegNr.ToString(), _ => LookupType.Kassenbeleg)
{
    protected override LookupType[] LookupTypes => [LookupType.Kassenbeleg];
    
    /// <summary>
    /// Each key maps to a test on a receipt and the typed text. "vnr" compares the receipt number
    /// as text, so "47" matches receipt 4711.
    /// </summary>
    protected override Dictionary<string, Expression<Func<KbuBelege, string, bool>>> FilterTypes => new()
    {
        { "vnr", (k, t) => (k.BelegNr.ToString() + string.Empty).Contains(t) }, //Vorgangsnummer
        { "kt", (k, t) => k.Buchungen.Any(b => b.KontoNr.Contains(t)) },
        { "sb", (k, t) => k.Buchungen.Any(b => b.KST.Contains(t)) },
        { "rnr", (k, t) => k.Buchungen.Any(b => b.KTR.Contains(t)) },
        { "abt", (k, t) => k.Buchungen.Any(b => b.Abteilung.Bezeichnung.Contains(t)) },
        { "betr", (k, t) => k.Buchungen.Any(b => (b.KoArt + string.Empty).Contains(t)) }, // jetzt: Kostenart, früher Betreff
        { "inf", (k, t) => k.Betreff.Contains(t) },
        { "qnr", (k, t) => k.QuittungsNr.Contains(t) },
        { "inh", (k, t) => k.Buchungen.Any(b => b.Bemerkung.Contains(t)) }
    };
    
    protected override void CreateZusaetzlichesMapping(IMappingExpression<KbuBelege, DtoVorgangSucheErgebnisKassenbeleg> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
    {
        // Only archive targets get Bezugsnummer and Bezugsart; for other targets this adds no
        // mapping.
        if (bezugsziel == Bezugsziel.Archiv)
            mappingExpression
                .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.BelegNr.ToString()))
                .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(_ => Bezugsart.Kassenbeleg));
    }

    /// <summary>
    /// One Where is chained per term, so terms combine with AND while the fields inside each clause
    /// combine with OR. For the terms "4711" and "Miete", a receipt needs some field containing
    /// each of them. With no terms the query comes back unfiltered. Unlike the named filters, this
    /// also checks the bookings' VorgangsNr.
    /// </summary>
    protected override Task<IQueryable<KbuBelege>> BaueAbfrageAsync(IQueryable<KbuBelege> query, DtoVorgangSucheBase suche) =>
        Task.FromResult(suche.Begriffe.Aggregate(
            query, (current, term) => current.Where(
                k => (k.BelegNr + string.Empty).Contains(term) || 
                     k.Betreff.Contains(term) || 
                     k.QuittungsNr.Contains(term) || 
                     k.Buchungen.Any(b => b.KontoNr.Contains(term)) || 
                     k.Buchungen.Any(b => b.KST.Contains(term)) || 
                     k.Buchungen.Any(b => b.KTR.Contains(term)) || 
                     k.Buchungen.Any(b => b.Abteilung.Bezeichnung.Contains(term)) || 
                     k.Buchungen.Any(b => b.Bemerkung.Contains(term)) || 
                     k.Buchungen.Any(b => b.VorgangsNr.Contains(term)) || 
                     k.Buchungen.Any(b => (b.KoArt + string.Empty).Contains(term))))); // jetzt: Kostenart, früher Betreff

    /// <summary>
    /// Results are ordered by receipt number.
    /// </summary>
    protected override Expression<Func<KbuBelege, int>> SortKriterium => k => k.BelegNr;
}
