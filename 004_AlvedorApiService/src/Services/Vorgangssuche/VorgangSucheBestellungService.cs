/*
 * Purchase-order search on the shared Vorgangssuche base, fixed to Bestellung entities, the
 * Bestellung_Allgemein right and LookupType.Bestellung. The base receives the key, name and sort
 * selectors and uses the overridden filters, query building and extra mapping. LoadAsync also
 * fetches orders by their numbers through the same mapping configuration. The search query and the
 * load query both exclude the row whose BestellNr starts with three spaces.
 */
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Bestelldaten;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

/// <summary>
/// Vorgangssuche der Bestellungen (Bestellnummer, Bezeichnung, Vorgang, Adressen); lädt Bestellungen auch über ihre Nummern.
/// </summary>
internal class VorgangSucheBestellungService(
    ILogger<VorgangSucheBestellungService> logger,
    IAlvedorContext ctx,
    IMapperConfigurationFactory mapperConfigurationFactory,
    IRechtService rechtService)
    : VorgangSucheBase<Bestellung, DtoVorgangSucheErgebnisBestellung, string>(logger, ctx, mapperConfigurationFactory, rechtService,
        Recht.Bestellung_Allgemein, b => b.BestellNr, b => b.Bezeichnung, b => b.BestellNr, _ => LookupType.Bestellung),
        IVorgangSucheBestellService
{
    protected override LookupType[] LookupTypes { get; } = [LookupType.Bestellung];

    /// <summary>
    /// Every filter matches by substring. Adresskuerzel matches if the order, delivery or
    /// commission address code contains the value.
    /// </summary>
    protected override Dictionary<string, Expression<Func<Bestellung, string, bool>>> FilterTypes { get; } = new()
    {
        { FilterType.Bestellnummer, (b, wert) => b.BestellNr.Contains(wert) },
        { FilterType.Vorgangsnummer, (b, wert) => b.VorgangsNr.Contains(wert) },
        { FilterType.Adresskuerzel, (b, wert) => b.BestellAdr.Contains(wert) || b.LieferAdr.Contains(wert) || b.KomAdr.Contains(wert) },
        { FilterType.Sachbearbeiter, (b, wert) => b.SachBearb.Contains(wert) },
        { FilterType.Betreff, (b, wert) => b.Bezeichnung.Contains(wert) },
    };

    /// <summary>
    /// The sort key is BestellNr, and LoadAsync orders by it descending.
    /// </summary>
    protected override Expression<Func<Bestellung, string>> SortKriterium => b => b.BestellNr;

    protected override Task<IQueryable<Bestellung>> BaueAbfrageAsync(IQueryable<Bestellung> query, DtoVorgangSucheBase suche)
    {
        // Words are AND-ed and fields are OR-ed. Besides the number fields, the delivery and
        // commission names are searched. The term "Schmidt 4711" keeps orders that contain both
        // strings somewhere in these fields.
        query = suche.Begriffe.Aggregate(query, (current, begriff) => current.Where(b =>
            b.BestellNr.Contains(begriff) || b.Bezeichnung.Contains(begriff) || b.VorgangsNr.Contains(begriff) ||
            b.BestellAdr.Contains(begriff) || b.LieferAdr.Contains(begriff) || b.KomAdr.Contains(begriff) ||
            b.LieferName.Contains(begriff) || b.KomName.Contains(begriff)));
        // ohne die Zeile des Nummernkreises (BestellNr mit drei Leerzeichen vorn)
        query = query.Where(b => !b.BestellNr.StartsWith("   "));

        // For SucheType.Aktive, only orders whose BestellFortschritt compares below Abgeschlossen
        // remain, so this depends on the numeric order of the enum values.
        if (suche.SucheType == SucheType.Aktive)
            query = query.Where(b => b.BestellFortschritt < BestellFortschritt.Abgeschlossen);

        // Nothing is awaited, so the finished query is wrapped in a completed task.
        return Task.FromResult(query);
    }

    /// <summary>
    /// The short address codes and the number fields are mapped to the DTO names. Lieferant comes
    /// from the BestellAdresse navigation's Name, and Bezugsart is always Bestellung. The
    /// bezugsziel and lookupType are not used here.
    /// </summary>
    protected override void CreateZusaetzlichesMapping(IMappingExpression<Bestellung, DtoVorgangSucheErgebnisBestellung> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
    {
        mappingExpression
            .ForMember(dto => dto.BestellAdresse, opt => opt.MapFrom(b => b.BestellAdr))
            .ForMember(dto => dto.LieferAdresse, opt => opt.MapFrom(b => b.LieferAdr))
            .ForMember(dto => dto.KommissionsAdresse, opt => opt.MapFrom(b => b.KomAdr))
            .ForMember(dto => dto.Lieferant, opt => opt.MapFrom(b => b.BestellAdresse.Name))
            .ForMember(dto => dto.Auftragsnummer, opt => opt.MapFrom(b => b.VorgangsNr))
            .ForMember(dto => dto.Betreff, opt => opt.MapFrom(b => b.Bezeichnung))
            .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(b => Bezugsart.Bestellung));
    }

    public async Task<IEnumerable<DtoVorgangSucheErgebnisBase>> LoadAsync(IEnumerable<string> keys, Bezugsziel bezugsziel)
    {
        Logger.LogTrace("{Method} ({keys}, {bezugsziel})", nameof(LoadAsync), keys, bezugsziel);

        // The keys are materialized once, so the emptiness check and the Contains in the query use
        // the same list.
        var keyList = keys.ToList();
        // With no keys, an empty result is returned without a database query.
        if (!keyList.Any())
            return [];

        var configuration = GetMappingConfiguration(LookupType.Bestellung, bezugsziel);
        // Keys that match no order are simply missing from the result, and duplicate keys do not
        // duplicate rows. The projection runs in the query, newest BestellNr first.
        return await AlvedorContext.Bestellung
            .Where(b => keyList.Contains(b.BestellNr) && !b.BestellNr.StartsWith("   "))
            .OrderByDescending(SortKriterium)
            .ProjectTo<DtoVorgangSucheErgebnisBestellung>(configuration)
            .ToArrayAsync();
    }
}
