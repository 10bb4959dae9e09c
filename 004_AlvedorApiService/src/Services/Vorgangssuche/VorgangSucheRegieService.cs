/*
 * Searches and loads Regie records and projects them into DtoVorgangSucheErgebnisRegie results,
 * with the shared search flow supplied by VorgangSucheBase. BaueAbfrageAsync narrows a query by
 * free-text terms, by per-user address restrictions from RechtService and optionally to active
 * order states. CreateZusaetzlichesMapping adds the Regie-specific address and reference mappings
 * to the configuration used for projection. LoadAsync fetches records by ProjNr under the same
 * address restrictions and projects them through the mapping configuration for the requested
 * Bezugsziel.
 */
namespace Alvedor.Api.Service.Services.Vorgangssuche;

using System.Linq.Expressions;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Alvedor.Api.Model.Values;

using global::AutoMapper;
using global::AutoMapper.QueryableExtensions;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

/// <summary>
/// Hands the base the Regie_Aufruf right, ProjNr and ProjBezeichnung as selectors, and a lookup
/// function that returns LookupType.Regie for every record.
/// </summary>
internal class VorgangSucheRegieService(ILogger<VorgangSucheRegieService> logger, Model.IAlvedorContext ctx,
    Alvedor.Api.Service.AutoMapper.Contracts.IMapperConfigurationFactory mapperConfigurationFactory,
    Alvedor.Api.Service.Services.Contracts.IRechtService rechtService) : VorgangSucheBase<Regie, DtoVorgangSucheErgebnisRegie, string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Regie_Aufruf, r => r.ProjNr, r => r.ProjBezeichnung, r => r.ProjNr, _ => LookupType.Regie), IVorgangSucheRegieService, IVorgangLoadService
{
    protected override LookupType[] LookupTypes { get; } = [LookupType.Regie];

    /// <summary>
    /// Empty, so no named filter expressions are offered for Regie.
    /// </summary>
    protected override Dictionary<string, Expression<Func<Regie, string, bool>>> FilterTypes { get; } = new()
    {
    };

    /// <summary>
    /// Runs for each mapping configuration, so these member mappings apply to every Bezugsziel;
    /// only the reference fields depend on it.
    /// </summary>
    protected override void CreateZusaetzlichesMapping(IMappingExpression<Regie, DtoVorgangSucheErgebnisRegie> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
    {
#pragma warning restore IDE0060 // Nicht verwendete Parameter entfernen
        mappingExpression.ForMember(dto => dto.AuftragStatus, opt => opt.MapFrom(entity => entity.AuftragStatus));
        mappingExpression.ForMember(dto => dto.Rechnungsadresse, opt => opt.MapFrom(entity => entity.ProjAdr));
        mappingExpression.ForMember(dto => dto.KommissionsAdresse, opt => opt.MapFrom(entity => entity.RechAdr));
        mappingExpression.ForMember(dto => dto.Lieferadresse, opt => opt.MapFrom(entity => entity.BauHrAdr));
        // Both targets take ProjNr as the reference number and differ only in the Bezugsart value.
        // Any other Bezugsziel gets no Bezugsnummer or Bezugsart mapping here.
        switch (bezugsziel)
        {
            case Bezugsziel.Aktivitaet:
                mappingExpression.ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.ProjNr));
                mappingExpression.ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => (Alvedor.Api.Model.Values.Archiv.Bezugsart)1));
                break;

            case Bezugsziel.Archiv:
                mappingExpression.ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.ProjNr));
                mappingExpression.ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => (Alvedor.Api.Model.Values.Archiv.Bezugsart)0));
                break;
        }
    }

    protected override async Task<IQueryable<Regie>> BaueAbfrageAsync(IQueryable<Regie> query, DtoVorgangSucheBase suche)
    {
        // Each term adds its own Where, so every term must match while any one field may satisfy
        // it. With terms "Müller" and "Berlin", a record passes if "Müller" appears in some field
        // and "Berlin" in some field, possibly a different one. No terms leave the query
        // unchanged.
        query = suche.Begriffe.Aggregate(query, (current, term) => current.Where(r =>
            r.ProjNr.Contains(term) ||
            r.ProjBezeichnung.Contains(term) ||
            r.RechnungsAdresse.AdrNrGes.Contains(term) ||
            r.RechnungsAdresse.Name.Contains(term) ||
            r.RechnungsAdresse.Strasse.Contains(term) ||
            r.RechnungsAdresse.Ort.PLZ.Contains(term) ||
            r.RechnungsAdresse.Ort.Ort.Contains(term) ||
            r.RechnungsAdresse.Zusatz.Contains(term) ||
            r.BauherrenAdresse.AdrNrGes.Contains(term) ||
            r.BauherrenAdresse.Name.Contains(term) ||
            r.BauherrenAdresse.Strasse.Contains(term) ||
            r.BauherrenAdresse.Ort.PLZ.Contains(term) ||
            r.BauherrenAdresse.Ort.Ort.Contains(term) ||
            r.BauherrenAdresse.Zusatz.Contains(term) ||
            r.ProjektAdresse.AdrNrGes.Contains(term) ||
            r.ProjektAdresse.Name.Contains(term) ||
            r.ProjektAdresse.Strasse.Contains(term) ||
            r.ProjektAdresse.Ort.PLZ.Contains(term) ||
            r.ProjektAdresse.Ort.Ort.Contains(term) ||
            r.ProjektAdresse.Zusatz.Contains(term) ||
            r.ExterneAuftragsnr.Contains(term) ||
            r.Auftraggeber.Contains(term) ||
            r.Info1.Contains(term) ||
            r.Info2.Contains(term) ||
            r.Info3.Contains(term) ||
            r.Kategorie.KategorieBez.Contains(term) ||
            r.Qualifikation.Contains(term) ||
            r.Abteilung.Bezeichnung.Contains(term) ||
            r.SachBearb.Contains(term)));

        // A null result means no restriction applies; otherwise each expression is chained as a
        // further Where, so a record must satisfy all of them.
        IEnumerable<Expression<Func<Regie, bool>>> beschraenkung = await RechtService.ErzeugeBeschraenkterRegieAdresszugriffAsync<Regie>();
        if (beschraenkung != null)
        {
            query = beschraenkung.Aggregate(query,
                (current, beschraenkung) => current.Where(beschraenkung));
        }

        // Only records whose AuftragStatus is one of these three states remain; other SucheType
        // values skip this filter.
        if (suche.SucheType == SucheType.Aktive)
        {
            RegieHauptStatus[] status = [RegieHauptStatus.Auftrag_Angeboten, RegieHauptStatus.Auftrag_Vereinbart_, RegieHauptStatus.Auftrag_ist_im_Verzug];
            query = query.Where(r => status.Contains(r.AuftragStatus.Value));
        }

        return query;
    }

    /// <summary>
    /// LoadAsync orders by this key descending; as a string, "10" sorts before "9" in ascending
    /// order.
    /// </summary>
    protected override Expression<Func<Regie, string>> SortKriterium => r => r.ProjNr;

    public async Task<IEnumerable<DtoVorgangSucheErgebnisBase>> LoadAsync(IEnumerable<string> keys,
        Bezugsziel bezugsziel)
    {
        Logger.LogTrace("{Method} ({keys}, {bezugsziel})", nameof(LoadAsync), keys, bezugsziel);
        // Materialized once so the emptiness check and the Contains in the query use the same
        // keys.
        List<string> keyList = keys.ToList();
        // Returns early without touching the database or the rights service.
        if (!keyList.Any())
            return [];

        var configuration = GetMappingConfiguration(LookupType.Regie, bezugsziel);
        var query = this.AlvedorContext.Regie.Where(r => keyList.Contains(r.ProjNr));
        // Applies the same address restriction as the search, so a key outside the user's allowed
        // addresses yields no row.
        IEnumerable<Expression<Func<Regie, bool>>> beschraenkung = await RechtService.ErzeugeBeschraenkterRegieAdresszugriffAsync<Regie>();
        if (beschraenkung != null)
        {
            query = beschraenkung.Aggregate(query,
                (current, beschraenkung) => current.Where(beschraenkung));
        }
        // ProjectTo applies the mapping inside the query, so only the DTO's columns are read.
        return await query.OrderByDescending(SortKriterium).ProjectTo<DtoVorgangSucheErgebnisRegie>(configuration).ToArrayAsync();
    }
}
