/*
 * Builds the device search for the Vorgang search on top of VorgangSucheBase, querying
 * GumvStammdaten and producing DtoVorgangSucheErgebnisGeraet results. The constructor hands the
 * base the right Geraete_Aufruf, the number and name selectors, a key selector and a fixed lookup
 * type. The overrides are hooks for the base: exact filters by field name, free-text narrowing of
 * the query, a sort key and extra mapping rules for status, holder and archive references.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Logging;
using AutoMapper;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Model.Entities.Geraete;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Artikel;
using System.Linq.Expressions;
using Alvedor.Api.Model.Values.Archiv;
using System.Threading.Channels;

namespace Alvedor.Api.Service.Services.Vorgangssuche
{
    /// <summary>
    /// The last base argument ignores its input, so every result gets LookupType.Geraet;
    /// Geraetenummer serves as both number and key.
    /// </summary>
    internal class VorgangSucheGeraetService(ILogger<VorgangSucheGeraetService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService) : VorgangSucheBase<GumvStammdaten, DtoVorgangSucheErgebnisGeraet, string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Geraete_Aufruf, g => g.Geraetenummer, g => g.Geraetename, g => g.Geraetenummer, _ => LookupType.Geraet)
    {
        /// <summary>
        /// Only the Geraet lookup type is offered, matching the fixed type passed to the base.
        /// </summary>
        protected override LookupType[] LookupTypes => [LookupType.Geraet];
        /// <summary>
        /// A fresh dictionary is built on each read; every entry is an exact equality test on one
        /// column, not a substring match. Some keys differ from their columns: "Bezeichnung" tests
        /// Geraetename and "Geraetebezeichnung" tests Kurztext2.
        /// </summary>
        protected override Dictionary<string, Expression<Func<GumvStammdaten, string, bool>>> FilterTypes => new()
        {
            {"Geraetenummer", (g, value) => g.Geraetenummer == value },
            {"RFID", (g, value) => g.RFID == value },
            {"Bezeichnung", (g, value) => g.Geraetename == value },
            {"Geraetebezeichnung", (g, value) => g.Kurztext2 == value },
            {"SeriennummerGeraet", (g, value) => g.Seriennummer == value },
            {"Lieferant", (g, value) => g.Lieferant == value },
            {"Verrechnungsbetrag", (g, value) => g.Verrechnungsbetrag == value },
        };

        protected override Task<IQueryable<GumvStammdaten>> BaueAbfrageAsync(IQueryable<GumvStammdaten> query, DtoVorgangSucheBase suche)
        {
            // Each term adds its own Where, so terms are combined with AND while the fields inside
            // one term are combined with OR. For example, terms "Bohr" and "123" keep only devices
            // where some field contains "Bohr" and some field contains "123". An empty Begriffe
            // list leaves the query unchanged.
            query = suche.Begriffe.Aggregate(query, (current, term) =>
                current.Where(g => g.Geraetenummer.Contains(term)
                                || g.RFID.Contains(term)
                                || g.Geraetename.Contains(term)
                                || g.Kurztext2.Contains(term)
                                || g.Seriennummer.Contains(term)
                                || g.Lieferant.Contains(term)
                                || g.Verrechnungsbetrag.Contains(term)
                                || g.Info1.Contains(term)
                                || g.Info2.Contains(term)
                                || g.Info3.Contains(term)
                                || g.Info4.Contains(term)
                                || g.Info5.Contains(term)
                                || g.Info6.Contains(term)
                                || g.Info7.Contains(term)
                                || g.Info8.Contains(term)
                                || g.Info9.Contains(term)
                                || g.Info10.Contains(term)
                                || g.Info11.Contains(term)
                                || g.Info12.Contains(term)
                                || g.Info13.Contains(term)
                                || g.Info14.Contains(term)
                                || g.Info15.Contains(term)
                                || g.Info16.Contains(term)
                                || g.Info17.Contains(term)
                                || g.Info18.Contains(term)
                                || g.Info19.Contains(term)
                                || g.Info20.Contains(term)
                                || g.Info21.Contains(term)
                                || g.Info22.Contains(term)
                                || g.Info23.Contains(term)
                                || g.Info24.Contains(term)
                                || g.Info25.Contains(term)
                                || g.Info26.Contains(term)
                                || g.Info27.Contains(term)
                                || g.Info28.Contains(term)
                                || g.Info29.Contains(term)
                                || g.Info30.Contains(term)
                                || g.Lieferant.Contains(term)
                )
            );


            // Only the Aktive search type hides retired devices; any other type includes them.
            if (suche.SucheType == SucheType.Aktive)
            {
                query = query.Where(g => g.Ausgemustert == false);
            }

            // Nothing is awaited, so the composed query is returned in an already completed task.
            return Task.FromResult(query);
        }

        /// <summary>
        /// Results are ordered by device number.
        /// </summary>
        protected override Expression<Func<GumvStammdaten, string>> SortKriterium => entity => entity.Geraetenummer;
        protected override void CreateZusaetzlichesMapping(IMappingExpression<GumvStammdaten, DtoVorgangSucheErgebnisGeraet> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
        {
            // Status is Eigen only when AusgOrt is 0, otherwise Ausgegeben; AusgegebenAn takes
            // AusgMitarbeiter and falls back to AusgLagerort when that is null.
            mappingExpression
                .ForMember(g => g.Status, opt => opt.MapFrom(e => e.AusgOrt == 0 ? GeraetStatus.Eigen : GeraetStatus.Ausgegeben))
                .ForMember(g => g.AusgegebenAn, opt => opt.MapFrom(e => e.AusgMitarbeiter ?? e.AusgLagerort));

            // For the Archiv target the result also carries the device number as Bezugsnummer and
            // GWGeraet as Bezugsart; other targets leave these members to the base mapping.
            if (bezugsziel == Bezugsziel.Archiv)
            {
                mappingExpression.ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.Geraetenummer))
                    .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.GWGeraet));

            }
        }
    }
}
