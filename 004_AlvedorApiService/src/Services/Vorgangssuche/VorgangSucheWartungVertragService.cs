/*
 * Narrows a WartVertraege query for the Vorgangssuche and sets up how matching contracts map to
 * DtoVorgangSucheErgebnisWartungVertrag. The constructor passes VorgangSucheBase the right
 * Recht.Wartung_Vertrag, the key selectors and a fixed lookup type, while the overrides supply the
 * query and mapping hooks. BaueAbfrageAsync adds free-text matching, then the access restrictions
 * from RechtService, then the optional active-only cut. CreateZusaetzlichesMapping adds the
 * address and number fields, and chooses Bezugsnummer and Bezugsart by Bezugsziel.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Logging;
using AutoMapper;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Vorgangssuche
{
    #region Klasse
    /// <summary>
    /// Every contract gets LookupType.Wartungsvertrag from the constant selector, which matches the
    /// single entry in LookupTypes.
    /// </summary>
    internal class VorgangSucheWartungVertragService(ILogger<VorgangSucheWartungVertragService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService) : VorgangSucheBase<WartVertraege, DtoVorgangSucheErgebnisWartungVertrag, string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Wartung_Vertrag, v => v.Nummer, v => v.Text, v => v.Nummer, _ => LookupType.Wartungsvertrag)
    {
        protected override LookupType[] LookupTypes => [LookupType.Wartungsvertrag];

        /// <summary>
        /// A new empty dictionary is returned on each access, so this search offers no named filter
        /// types.
        /// </summary>
        protected override Dictionary<string, Expression<Func<WartVertraege, string, bool>>> FilterTypes => new();

        protected override async Task<IQueryable<WartVertraege>> BaueAbfrageAsync(IQueryable<WartVertraege> query, DtoVorgangSucheBase suche)
        {
            // Aggregate chains one Where per term, so terms are combined with AND, while the
            // fields checked for one term are combined with OR. With terms "Muster" and "12", a
            // contract passes only if some field contains "Muster" and some field, possibly a
            // different one, contains "12". An empty Begriffe leaves the query unchanged. Fields
            // are read from the contract, its WartAnlage, the anlage's address entities and its
            // Abteilung.
            query = suche.Begriffe.Aggregate(query,
                (current, term) => current.Where(w =>
                       w.AnlagenNr.Contains(term)
                    || w.Nummer.Contains(term)
                    || w.Selekt.Contains(term)
                    || w.Info1.Contains(term)
                    || w.Info2.Contains(term)
                    || w.Info3.Contains(term)
                    || w.Text.Contains(term)
                    || w.WartAnlage.Bemerkungen.Contains(term)
                    || w.WartAnlage.Bezeichnung.Contains(term)
                    || w.WartAnlage.AnlagenAdresse.AdrNrGes.Contains(term)
                    || w.WartAnlage.AnlagenAdresse.Name.Contains(term)
                    || w.WartAnlage.AnlagenAdresse.Strasse.Contains(term)
                    || w.WartAnlage.AnlagenAdresse.Zusatz.Contains(term)
                    || w.WartAnlage.EigentuemerAdresse.AdrNrGes.Contains(term)
                    || w.WartAnlage.EigentuemerAdresse.Name.Contains(term)
                    || w.WartAnlage.EigentuemerAdresse.Strasse.Contains(term)
                    || w.WartAnlage.EigentuemerAdresse.Zusatz.Contains(term)
                    || w.WartAnlage.MieterAdresse.AdrNrGes.Contains(term)
                    || w.WartAnlage.MieterAdresse.Name.Contains(term)
                    || w.WartAnlage.MieterAdresse.Strasse.Contains(term)
                    || w.WartAnlage.MieterAdresse.Zusatz.Contains(term)
                    || w.WartAnlage.HausverwalterAdresse.AdrNrGes.Contains(term)
                    || w.WartAnlage.HausverwalterAdresse.Name.Contains(term)
                    || w.WartAnlage.HausverwalterAdresse.Strasse.Contains(term)
                    || w.WartAnlage.HausverwalterAdresse.Zusatz.Contains(term)
                    || w.WartAnlage.HausmeisterAdresse.AdrNrGes.Contains(term)
                    || w.WartAnlage.HausmeisterAdresse.Name.Contains(term)
                    || w.WartAnlage.HausmeisterAdresse.Strasse.Contains(term)
                    || w.WartAnlage.HausmeisterAdresse.Zusatz.Contains(term)
                    || w.WartAnlage.PaechterAdresse.AdrNrGes.Contains(term)
                    || w.WartAnlage.PaechterAdresse.Name.Contains(term)
                    || w.WartAnlage.PaechterAdresse.Strasse.Contains(term)
                    || w.WartAnlage.PaechterAdresse.Zusatz.Contains(term)
                    || w.WartAnlage.RechnungsAdresse.AdrNrGes.Contains(term)
                    || w.WartAnlage.RechnungsAdresse.Name.Contains(term)
                    || w.WartAnlage.RechnungsAdresse.Strasse.Contains(term)
                    || w.WartAnlage.RechnungsAdresse.Zusatz.Contains(term)
                    || w.WartAnlage.BenutzerFeld1.Contains(term)
                    || w.WartAnlage.BenutzerFeld2.Contains(term)
                    || w.WartAnlage.BenutzerFeld3.Contains(term)
                    || w.WartAnlage.BenutzerFeld4.Contains(term)
                    || w.WartAnlage.BenutzerFeld5.Contains(term)
                    || w.WartAnlage.BenutzerFeld6.Contains(term)
                    || w.WartAnlage.BenutzerFeld7.Contains(term)
                    || w.WartAnlage.BenutzerFeld8.Contains(term)
                    || w.WartAnlage.BenutzerFeld9.Contains(term)
                    || w.WartAnlage.BenutzerFeld10.Contains(term)
                    || w.WartAnlage.AnlagenOrt.Contains(term)
                    || w.WartAnlage.Brennstoffart.Contains(term)
                    || w.Selekt.Contains(term)
                    || w.WartAnlage.Monteur.Contains(term)
                    || w.WartAnlage.InfoText.Contains(term)
                    || w.WartAnlage.ZuProjNr.Contains(term)
                    || w.WartAnlage.Qualifikation.Contains(term)
                    || w.WartAnlage.Abteilung.Bezeichnung.Contains(term)
                ));

            // Restrictions are applied after the text filter. A null result means the user has no
            // address restriction for contracts.
            IEnumerable<Expression<Func<WartVertraege, bool>>> berechtigungsFilter = await RechtService.ErzeugeBeschraenkterWartVertraegeAdresszugriffAsync();
            if (berechtigungsFilter != null)
            {
                // Each restriction becomes its own Where, so a contract must satisfy all of them.
                query = berechtigungsFilter.Aggregate(query,
                    (current, beschraenkung) => current.Where(beschraenkung));
            }

            // Any SucheType other than Aktive returns the query as built so far.
            return suche.SucheType switch
            {
                /*Vorgegeben wird, ob die Suche auf alle oder aktive
                * Vorhaben angewendet wird.*/
                SucheType.Aktive => query.Where(v => v.Ende == null || v.Ende >= DateTime.Today),
                // Alle Wartungen. Keine Einschraenkung noetig.
                _ => query
            };
        }

        /// <summary>
        /// Results are ordered by Nummer as a string, so "10" sorts before "9".
        /// </summary>
        protected override Expression<Func<WartVertraege, string>> SortKriterium => (v) => v.Nummer;

        protected override void CreateZusaetzlichesMapping(IMappingExpression<WartVertraege, DtoVorgangSucheErgebnisWartungVertrag> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
        {
            // These mappings apply to every Bezugsziel. Lieferadresse comes from the anlage's
            // AnlagenAdr, not from a separate delivery address.
            mappingExpression.ForMember(dto => dto.Rechnungsadresse, opt => opt.MapFrom(entity => entity.WartAnlage.RechnungsAdr));
            mappingExpression.ForMember(dto => dto.EigentuemerAdresse, opt => opt.MapFrom(entity => entity.WartAnlage.EigentuemerAdr));
            mappingExpression.ForMember(dto => dto.Lieferadresse, opt => opt.MapFrom(e => e.WartAnlage.AnlagenAdr));
            mappingExpression.ForMember(dto => dto.Vertragsnummer, opt => opt.MapFrom(e => e.Nummer));
            mappingExpression.ForMember(dto => dto.AnlagenBetreff, opt => opt.MapFrom(e => e.WartAnlage.Bezeichnung));

            // Only Aktivitaet and Archiv set Bezugsnummer and Bezugsart here. For any other
            // Bezugsziel, this method gives those two members no explicit mapping.
            switch (bezugsziel)
            {
                case Bezugsziel.Aktivitaet:
                    // The link number for Aktivitaet is the anlage number stored on the contract,
                    // not the contract number.
                    mappingExpression.ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.AnlagenNr));
                    mappingExpression.ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.WartungVertrag));
                    break;
                case Bezugsziel.Archiv:
                    // For Archiv, the contract's own Nummer identifies it. The Bezugsart also
                    // differs from the Aktivitaet case.
                    mappingExpression.ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.Nummer));
                    mappingExpression.ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.AlvedorWartungVertrag));
                    break;
            }
        }
    }
    #endregion
}
