/*
 * Searches and reloads maintenance orders (WartAuftraege) and projects them into
 * DtoVorgangSucheErgebnisWartungAuftrag results. The shared base class gets the Wartung_Auftraege
 * right, the key and text selectors and a fixed Wartungsauftrag lookup type. The overrides then
 * supply the entity-specific parts: a free-text predicate, extra query narrowing by status and
 * address-access restrictions, and mapping rules that depend on the Bezugsziel. LoadAsync fetches
 * orders by their order numbers and applies the same restrictions, sort key and mapping
 * configuration, so loaded results match those produced by a search.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Archiv;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Vorgangssuche
{
  /// <summary>
  /// The lookup-type selector ignores the entity and always yields Wartungsauftrag, which matches
  /// the single entry in LookupTypes.
  /// </summary>
  internal class VorgangSucheWartungAuftragService(ILogger<VorgangSucheWartungAuftragService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService) : VorgangSucheBase<WartAuftraege, DtoVorgangSucheErgebnisWartungAuftrag, string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Wartung_Auftraege, a => a.AuftragsNr, a => a.Betreff, a => a.AuftragsNr, _ => LookupType.Wartungsauftrag), IVorgangSucheWartungAuftragService, IVorgangLoadService
  {
    protected override LookupType[] LookupTypes =>
    [
      LookupType.Wartungsauftrag,
    ];
    /// <summary>
    /// The getter builds a new dictionary on each access. The only filter key is "*", and a row
    /// matches when any listed field, whether on the order or on the plant's addresses, category or
    /// department, contains the term, because the checks are joined by OR.
    /// </summary>
    protected override Dictionary<string, Expression<Func<WartAuftraege, string, bool>>> FilterTypes => new()
    {
      { "*", (w, term) =>
          w.AuftragsNr.Contains(term)
          || w.AnlagenNr.Contains(term)
          || w.Betreff.Contains(term)
          || w.Anlage.Bemerkungen.Contains(term)
          || w.Anlage.AnlagenAdresse.AdrNrGes.Contains(term)
          || w.Anlage.AnlagenAdresse.Name.Contains(term)
          || w.Anlage.AnlagenAdresse.Strasse.Contains(term)
          || w.Anlage.AnlagenAdresse.Zusatz.Contains(term)
          || w.Anlage.EigentuemerAdresse.AdrNrGes.Contains(term)
          || w.Anlage.EigentuemerAdresse.Name.Contains(term)
          || w.Anlage.EigentuemerAdresse.Strasse.Contains(term)
          || w.Anlage.EigentuemerAdresse.Zusatz.Contains(term)
          || w.Anlage.MieterAdresse.AdrNrGes.Contains(term)
          || w.Anlage.MieterAdresse.Name.Contains(term)
          || w.Anlage.MieterAdresse.Strasse.Contains(term)
          || w.Anlage.MieterAdresse.Zusatz.Contains(term)
          || w.Anlage.HausverwalterAdresse.AdrNrGes.Contains(term)
          || w.Anlage.HausverwalterAdresse.Name.Contains(term)
          || w.Anlage.HausverwalterAdresse.Strasse.Contains(term)
          || w.Anlage.HausverwalterAdresse.Zusatz.Contains(term)
          || w.Anlage.HausmeisterAdresse.AdrNrGes.Contains(term)
          || w.Anlage.HausmeisterAdresse.Name.Contains(term)
          || w.Anlage.HausmeisterAdresse.Strasse.Contains(term)
          || w.Anlage.HausmeisterAdresse.Zusatz.Contains(term)
          || w.Anlage.PaechterAdresse.AdrNrGes.Contains(term)
          || w.Anlage.PaechterAdresse.Name.Contains(term)
          || w.Anlage.PaechterAdresse.Strasse.Contains(term)
          || w.Anlage.PaechterAdresse.Zusatz.Contains(term)
          || w.Anlage.RechnungsAdresse.AdrNrGes.Contains(term)
          || w.Anlage.RechnungsAdresse.Name.Contains(term)
          || w.Anlage.RechnungsAdresse.Strasse.Contains(term)
          || w.Anlage.RechnungsAdresse.Zusatz.Contains(term)
          || w.BenutzerFeld1.Contains(term)
          || w.BenutzerFeld2.Contains(term)
          || w.BenutzerFeld3.Contains(term)
          || w.BenutzerFeld4.Contains(term)
          || w.BenutzerFeld5.Contains(term)
          || w.SachBearb.Contains(term)
          || w.ExtAuftragsNr.Contains(term)
          || w.Auftraggeber.Contains(term)
          || w.Kategorie.KategorieBez.Contains(term)
          || w.ZuProjNr.Contains(term)
          || w.Qualifikation.Contains(term)
          || w.Abteilung.Bezeichnung.Contains(term)
      },
    };

    /// <summary>
    /// These members are added to the mapping that GetMappingConfiguration creates, so LoadAsync
    /// and the search share them for the same Bezugsziel.
    /// </summary>
    protected override void CreateZusaetzlichesMapping(IMappingExpression<WartAuftraege, DtoVorgangSucheErgebnisWartungAuftrag> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
    {
      mappingExpression.ForMember(dto => dto.AuftragStatus, opt => opt.MapFrom(entity => entity.Status));
      mappingExpression.ForMember(dto => dto.Rechnungsadresse, opt => opt.MapFrom(entity => entity.Anlage.RechnungsAdr));
      mappingExpression.ForMember(dto => dto.EigentuemerAdresse, opt => opt.MapFrom(entity => entity.Anlage.EigentuemerAdr));
      mappingExpression.ForMember(dto => dto.HausverwalterAdresse, opt => opt.MapFrom(entity => entity.Anlage.HausverwalterAdr));
      mappingExpression.ForMember(dto => dto.Lieferadresse, opt => opt.MapFrom(entity => entity.ProjAdr));
      mappingExpression.ForMember(dto => dto.Wartungsanlagennummer, opt => opt.MapFrom(e => e.AnlagenNr));
      mappingExpression.ForMember(dto => dto.AnlagenBetreff, opt => opt.MapFrom(e => e.Anlage.Bezeichnung));

      // For a Bezugsziel other than Aktivitaet or Archiv, this method sets no Bezugsnummer or
      // Bezugsart.
      switch (bezugsziel)
      {
        // When the target is an activity, the reference points at the plant through AnlagenNr
        // rather than at the order itself.
        case Bezugsziel.Aktivitaet:
          mappingExpression.ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.AnlagenNr));
          mappingExpression.ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.Wartungsanlage));
          break;
        case Bezugsziel.Archiv:
          mappingExpression.ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.AuftragsNr));
          mappingExpression.ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.Wartungsauftrag));
          break;
      }
    }

    /// <summary>
    /// Filters added here are combined with AND onto the incoming query.
    /// </summary>
    protected override async Task<IQueryable<WartAuftraege>> BaueAbfrageAsync(IQueryable<WartAuftraege> query, DtoVorgangSucheBase suche)
    {
      // The filter applies only when the caller passes a "status" entry; otherwise every status
      // remains.
      if (suche.AdditionalSearchParams != null && suche.AdditionalSearchParams.TryGetValue("status", out var statusp))
      {
        // "1;3" becomes two enum values cast from 1 and 3. An empty or non-numeric part makes
        // int.Parse throw a FormatException, so the whole search fails rather than skipping that
        // part.
        var status = statusp.Split(';').Select(_ => (WartAuftragStatus)int.Parse(_)).ToArray();
        query = query.Where(_ => status.Contains(_.Status.Value));
      }

      // When the rights service returns null, the query is not narrowed by address access.
      if (await RechtService.ErzeugeBeschraenkterWartAuftragAdresszugriffAsync() is { } rechte)
      {
        // Each restriction is chained as its own Where, so a row must satisfy all of them.
        query = rechte.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
      }

      return query;
    }

    /// <summary>
    /// LoadAsync sorts by this plant number in descending order.
    /// </summary>
    protected override Expression<Func<WartAuftraege, string>> SortKriterium => a => a.AnlagenNr;

    public async Task<IEnumerable<DtoVorgangSucheErgebnisBase>> LoadAsync(IEnumerable<string> keys, Bezugsziel bezugsziel)
    {
      Logger.LogTrace("{Method} ({keys}, {bezugsziel})", nameof(LoadAsync), keys, bezugsziel);

      // Materialising the keys once avoids enumerating the sequence twice and gives the query a
      // list for Contains.
      var keyList = keys.ToList();
      if (!keyList.Any())
      {
        // With no keys, the method returns an empty result without building a mapping or querying
        // the database.
        return [];
      }

      var configuration = GetMappingConfiguration(LookupType.Wartungsauftrag, bezugsziel);
      var query = AlvedorContext.WartAuftraege.Where(r => keyList.Contains(r.AuftragsNr));
      // This uses the same address-access narrowing as BaueAbfrageAsync, so loading by key cannot
      // return orders that a search would hide.
      if (await RechtService.ErzeugeBeschraenkterWartAuftragAdresszugriffAsync() is { } rechte)
      {
        query = rechte.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
      }

      // Projection happens in the query through ProjectTo with the Bezugsziel-specific
      // configuration, and ToArrayAsync executes it asynchronously.
      return await query
        .OrderByDescending(SortKriterium)
        .ProjectTo<DtoVorgangSucheErgebnisWartungAuftrag>(configuration)
        .ToArrayAsync();
    }
  }
}
