/*
 * Searches invoices that have at least one dunning date, serving the Mahnung lookup type.
 * BaueAbfrageAsync narrows the query once per search term, requiring each term in at least one of
 * many invoice, address and department fields, then keeps only dunned invoices. The mapping adds
 * address key, project number and a dunning level from 1 to 4, plus an invoice reference when the
 * target is the archive. Key and sort selectors all use the invoice number.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using LinqKit;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangssuche
{
    /// <summary>
    /// The base receives the invoice access right, the invoice number for all three key selectors,
    /// and a lookup-type selector that returns Mahnung for every row.
    /// </summary>
    internal class VorgangSucheMahnungService(ILogger<VorgangSucheMahnungService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService) : VorgangSucheBase<Rechnung, DtoVorgangSucheErgebnisRechnungGutschriftMahnung, string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Rechnung_Aufruf, r => r.RechNr, r => r.RechNr, r => r.RechNr, _ => LookupType.Mahnung)
    {
        protected override LookupType[] LookupTypes { get; } = new[] { LookupType.Mahnung };

        /// <summary>
        /// Looks up, by reflection, the name of the parameter of type LookupType in the DTO's first
        /// constructor and pairs it with the given type; First throws if no such parameter exists.
        /// </summary>
        protected override (string, LookupType)? BaueAlternativenDtoLookupType(LookupType lookupType)
        {
            return (
                typeof(DtoVorgangSucheErgebnisRechnungGutschriftMahnung).GetConstructors()[0].GetParameters().First(pInfo => pInfo.ParameterType == typeof(LookupType)).Name, lookupType);
        }

        /// <summary>
        /// Left empty, so there are no extra named filters for this search.
        /// </summary>
        protected override Dictionary<string, Expression<Func<Rechnung, string, bool>>> FilterTypes { get; } = new();

        protected override void CreateZusaetzlichesMapping(IMappingExpression<Rechnung, DtoVorgangSucheErgebnisRechnungGutschriftMahnung> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
        {
            mappingExpression
                .ForMember(dto => dto.Rechnungsadresse, opt => opt.MapFrom(entity => entity.AdrKuerz))
                .ForMember(dto => dto.Auftragsnummer, opt => opt.MapFrom(e => e.ProjNr))
                .ForMember(dto => dto.Mahnstatus, opt => opt.MapFrom(e => e.MahnDat4 != null ? 4 : e.MahnDat3 != null ? 3 : e.MahnDat2 != null ? 2 : 1));
            // For archive targets, the reference is the invoice number, typed as an invoice.
            if (bezugsziel == Bezugsziel.Archiv)
            {
                mappingExpression
                    .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.RechNr))
                    .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.Rechnung));
            }
        }

        protected override Task<IQueryable<Rechnung>> BaueAbfrageAsync(IQueryable<Rechnung> query, DtoVorgangSucheBase suche)
        {
            // Each term adds another Where, so terms combine with AND while fields combine with
            // OR; for example, "Meier" and "Hamburg" must both appear, though possibly in
            // different fields. An empty term list leaves the query unchanged.
            query = suche.Begriffe.Aggregate(query, (current, term) => current
                .Where(
                    r =>
                        r.RechNr.Contains(term) ||
                        r.Betreff.Contains(term) ||
                        r.AuftrNr.Contains(term) ||
                        r.AdrKuerz.Contains(term) ||
                        r.Adresse.Name.Contains(term) ||
                        r.Adresse.Strasse.Contains(term) ||
                        r.Adresse.Ort.PLZ.Contains(term) ||
                        r.Adresse.Ort.Ort.Contains(term) ||
                        r.Info1.Contains(term) ||
                        r.Info2.Contains(term) ||
                        r.Info3.Contains(term) ||
                        r.BenutzerId.Contains(term) ||
                        r.Abteilung.Bezeichnung.Contains(term) ||
                        r.Kategorie.Contains(term) ||
                        r.BemerkZahlEingang.Contains(term) ||
                        r.DebNr.Contains(term) ||
                        r.ProjNr.Contains(term)));
            // Applied after the term filters, so only invoices with at least one dunning level
            // reach the result.
            query = query.Where(p => p.MahnDat1 != null || p.MahnDat2 != null || p.MahnDat3 != null || p.MahnDat4 != null);

            // No asynchronous work is done; the query is returned as an already completed task.
            return Task.FromResult(query);
        }

        /// <summary>
        /// The invoice number is a string, so ordering is lexicographic: "100" sorts before "20".
        /// </summary>
        protected override Expression<Func<Rechnung, string>> SortKriterium => m => m.RechNr;
    }
}
