/*
 * Database-backed address search on the shared Vorgangssuche base, fixed to AdrAdressen, the
 * Adressverwaltung right and LookupType.Adresse. Lookup types, filter types and the extra mapping
 * are delegated to the injected helper, so they match the Elasticsearch variant; only the query
 * itself is built here. BaueAbfrageAsync first narrows by the search words and then applies the
 * user's address restrictions.
 */
using System.Linq.Expressions;
using AutoMapper;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

/// <summary>
/// Adress-Suche in der Datenbank (wenn Elasticsearch für Adressen nicht aktiv ist);
/// Filter und Zusatz-Mapping kommen wie bei <see cref="VorgangSucheAdresseElasticSearchService"/> aus dem <see cref="IVorgangSucheAdresseHelperService"/>.
/// </summary>
internal class VorgangSucheAdresseService(
    ILogger<VorgangSucheAdresseService> logger,
    IAlvedorContext ctx,
    IMapperConfigurationFactory mapperConfigurationFactory,
    IRechtService rechtService,
    IVorgangSucheAdresseHelperService adresseHelper)
    : VorgangSucheBase<AdrAdressen, DtoVorgangSucheErgebnisAdresse, string>(logger, ctx, mapperConfigurationFactory, rechtService,
        Recht.Adressverwaltung, a => a.AdrNrGes, a => a.Name, a => a.AdrNrGes, _ => LookupType.Adresse)
{
    /// <summary>
    /// A new array is built from the helper's Type on every access.
    /// </summary>
    protected override LookupType[] LookupTypes => adresseHelper.Type.ToArray();

    protected override Dictionary<string, Expression<Func<AdrAdressen, string, bool>>> FilterTypes => adresseHelper.FilterTypes;

    protected override Expression<Func<AdrAdressen, string>> SortKriterium => a => a.AdrNrGes;

    /// <summary>
    /// The lookup type is not passed on; the helper receives only the mapping and the Bezugsziel.
    /// </summary>
    protected override void CreateZusaetzlichesMapping(IMappingExpression<AdrAdressen, DtoVorgangSucheErgebnisAdresse> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
        => adresseHelper.CreateZusaetzlichesMapping(mappingExpression, bezugsziel);

    protected override async Task<IQueryable<AdrAdressen>> BaueAbfrageAsync(IQueryable<AdrAdressen> query, DtoVorgangSucheBase suche)
    {
        // Every word must occur in at least one field: words are AND-ed, fields are OR-ed. "Meier
        // Berlin" keeps addresses with "Meier", for example in Name, and "Berlin", for example in
        // Ort.
        query = suche.Begriffe.Aggregate(query, (current, begriff) => current.Where(a =>
            a.AdrNrGes.Contains(begriff) || a.Name.Contains(begriff) || a.Vorname.Contains(begriff) || a.Zusatz.Contains(begriff) ||
            a.Strasse.Contains(begriff) || a.Ort.PLZ.Contains(begriff) || a.Ort.Ort.Contains(begriff)));

        // Null means unrestricted. Otherwise each restriction is another Where, so all of them
        // must hold.
        var beschraenkungen = await RechtService.ErzeugeBeschraenkterAdresszugriffAsync();
        return beschraenkungen?.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung)) ?? query;
    }
}
