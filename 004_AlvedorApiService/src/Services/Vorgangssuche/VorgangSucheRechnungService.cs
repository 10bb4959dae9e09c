/*
 * Builds the search over invoice records for the process search, covering both invoices and credit
 * notes, which share one entity and are told apart only by RechTyp. BaueAbfrageAsync narrows a
 * query by free-text terms and then by lookup type. FilterTypes offers named per-field substring
 * filters keyed by the filter DTO's property names. CreateZusaetzlichesMapping adds AutoMapper
 * rules to the result DTO, with a Bezugsart of -130 for credit notes and -110 otherwise. Archive
 * targets also get Bezugsnummer. Every other step, along with how these members are called, is
 * left to VorgangSucheBase.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Service.Services.Vorgangssuche
{
    /// <summary>
    /// The base receives the Rechnung_Aufruf right, RechNr as all three key selectors, and a
    /// selector that yields LookupType.Rechnung for every entity, even for credit notes.
    /// </summary>
    internal class VorgangSucheRechnungService(ILogger<VorgangSucheRechnungService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService) : VorgangSucheBase<Rechnung, DtoVorgangSucheErgebnisRechnungGutschriftMahnung, string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Rechnung_Aufruf, r => r.RechNr, r => r.RechNr, r => r.RechNr, _ => LookupType.Rechnung)
    {
        /// <summary>
        /// The RechTyp value that marks a credit note; BaueAbfrageAsync splits the query on it.
        /// </summary>
        private const int Gutschrift = 2;
        
        #region Properties
        protected override LookupType[] LookupTypes { get; } = new [] { LookupType.Rechnung, LookupType.Gutschrift };

        /// <summary>
        /// Pairs the caller's lookup type with the name of the first LookupType-typed parameter on
        /// the first public constructor reflection returns for the result DTO. First throws if no
        /// such parameter exists.
        /// </summary>
        protected override ValueTuple<string, LookupType>? BaueAlternativenDtoLookupType(LookupType lookupType)
            => (typeof(DtoVorgangSucheErgebnisRechnungGutschriftMahnung).GetConstructors()[0].GetParameters()
                    .First(pInfo => pInfo.ParameterType == typeof(LookupType)).Name, lookupType);

        /// <summary>
        /// Each predicate is a substring match of the filter text against one field. AbtNr is
        /// numeric and is compared as text, so filter "12" matches department 312.
        /// </summary>
        protected override Dictionary<string, Expression<Func<Rechnung, string, bool>>> FilterTypes { get; } =
            new()
            {
                [nameof(DtoVorgangSucheFilterRechnungGutschriftMahnung.AdrAbt)] =
                    (rechnung, filtertext) => rechnung.AbtNr.ToString().Contains(filtertext),
                [nameof(DtoVorgangSucheFilterRechnungGutschriftMahnung.AdrFirma)] =
                    (rechnung, filtertext) => rechnung.Adresse.Name.Contains(filtertext),
                [nameof(DtoVorgangSucheFilterRechnungGutschriftMahnung.AdrStrasse)] =
                    (rechnung, filtertext) => rechnung.Adresse.Strasse.Contains(filtertext),
                [nameof(DtoVorgangSucheFilterRechnungGutschriftMahnung.AdrVorname)] =
                    (rechnung, filtertext) => rechnung.Adresse.Vorname.Contains(filtertext),
                [nameof(DtoVorgangSucheFilterRechnungGutschriftMahnung.DebNr)] =
                    (rechnung, filtertext) => rechnung.DebNr.Contains(filtertext),
                [nameof(DtoVorgangSucheFilterRechnungGutschriftMahnung.ProjNr)] =
                    (rechnung, filtertext) => rechnung.ProjNr.Contains(filtertext)
            };
        #endregion

        #region Methods
        protected override void CreateZusaetzlichesMapping(IMappingExpression<Rechnung, DtoVorgangSucheErgebnisRechnungGutschriftMahnung> mappingExpression,
            Bezugsziel bezugsziel, LookupType lookupType)
        {
            // Auftragsnummer is filled from ProjNr, not from AuftrNr.
            mappingExpression.ForMember(dto => dto.Rechnungsadresse, opt => opt.MapFrom(entity => entity.AdrKuerz))
                .ForMember(dto => dto.Auftragsnummer, opt => opt.MapFrom(e => e.ProjNr));
            // lookupType is captured into the mapping expressions, so each configured mapping is
            // fixed to one lookup type.
            if (bezugsziel == Bezugsziel.Archiv)
            {
                mappingExpression.ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.RechNr))
                    .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => (Alvedor.Api.Model.Values.Archiv.Bezugsart)(lookupType == LookupType.Gutschrift ? -130 : -110)));
                // Returning here keeps Bezugsart from being configured a second time by the
                // non-archive rule below.
                return;
            }

            mappingExpression.ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(e => (Alvedor.Api.Model.Values.Archiv.Bezugsart)(lookupType == LookupType.Gutschrift ? -130 : -110)));
        }

        protected override Task<IQueryable<Rechnung>> BaueAbfrageAsync(IQueryable<Rechnung> query, DtoVorgangSucheBase suche)
        {
            // Each term adds its own Where clause, so terms are ANDed while the fields within one
            // term are ORed. For example, terms "Meier" and "Bonn" keep only records where some
            // field contains Meier and some field contains Bonn. With no terms, the query is
            // unchanged.
            query = suche.Begriffe.Aggregate(query,
                (current, term) => current.Where(r => r.RechNr.Contains(term)
                                                      || r.Betreff.Contains(term)
                                                      || r.AuftrNr.Contains(term)
                                                      || r.AdrKuerz.Contains(term)
                                                      || r.Adresse.Name.Contains(term)
                                                      || r.Adresse.Strasse.Contains(term)
                                                      || r.Adresse.Ort.PLZ.Contains(term)
                                                      || r.Adresse.Ort.Ort.Contains(term)
                                                      || r.Info1.Contains(term)
                                                      || r.Info2.Contains(term)
                                                      || r.Info3.Contains(term)
                                                      || r.BenutzerId.Contains(term)
                                                      || r.Abteilung.Bezeichnung.Contains(term)
                                                      || r.Kategorie.Contains(term)
                                                      || r.BemerkZahlEingang.Contains(term)
                                                      || r.DebNr.Contains(term)
                                                      || r.ProjNr.Contains(term)));
            // Only Gutschrift selects credit notes. Every other lookup type, including Rechnung,
            // keeps all rows whose RechTyp is not 2.
            query = suche.LookupType == LookupType.Gutschrift ? query.Where(p => p.RechTyp == Gutschrift) : query.Where(p => p.RechTyp != Gutschrift);
            
            // No asynchronous work is done; the composed query is wrapped in a completed task.
            return Task.FromResult(query);
        }

        /// <summary>
        /// RechNr is a string, so the sort is textual rather than numeric.
        /// </summary>
        protected override Expression<Func<Rechnung, string>> SortKriterium => r => r.RechNr;

        #endregion
    }
}
