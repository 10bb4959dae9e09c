/*
 * Adapts VorgangSucheBase to Angebot records, which this one service serves for both offer and
 * order lookups. It supplies a named filter expression per searchable field, a query in which
 * every search term must appear in at least one of sixteen text fields, offer number as the sort
 * key, and extra mapping members for date, address, order number and status. When the mapping
 * target is the archive, it also maps a reference number and reference type. The status text comes
 * from the injected IStatusService, which is the only dependency beyond those handed to the base
 * constructor.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Offene_Posten;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Alvedor.Shared;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

internal class VorgangSucheAngebotService : VorgangSucheBase<Angebot, DtoVorgangSucheErgebnisAngebot, string>
{
    #region Felder

    private readonly IStatusService _statusService;

    #endregion

    #region Properties

    protected override LookupType[] LookupTypes { get; } =
        [
            LookupType.Angebot,
            LookupType.Auftrag
        ];

    /// <summary>
    /// Each entry takes the entity and one term and decides a match; Alle ignores the term and
    /// matches every row. The remaining entries check the same sixteen fields that BaueAbfrageAsync
    /// combines, with AdrBemerkung checking Info3.
    /// </summary>
    protected override Dictionary<string, Expression<Func<Angebot, string, bool>>> FilterTypes { get; } =
        new()
        {
            { FilterType.Alle, (angebot, term) => true },
            { FilterType.AngebotsNr, (angebot, term) => angebot.AngebotsNr.Contains(term) },
            { FilterType.AngBetreff, (angebot, term) => angebot.Betreff.Contains(term) },
            { FilterType.AuftragsNr, (angebot, term) => angebot.AuftrNr.Contains(term) },
            { FilterType.AngebotAdresse, (angebot, term) => angebot.AngAdresse.Contains(term) },
            { FilterType.AdrName, (angebot, term) => angebot.Adresse.Name.Contains(term) },
            { FilterType.AdrStrasse, (angebot, term) => angebot.Adresse.Strasse.Contains(term) },
            { FilterType.AdrPLZ, (angebot, term) => angebot.Adresse.Ort.PLZ.Contains(term) },
            { FilterType.AdrOrt, (angebot, term) => angebot.Adresse.Ort.Ort.Contains(term) },
            { FilterType.AdrInfo1, (angebot, term) => angebot.Info1.Contains(term) },
            { FilterType.AdrInfo2, (angebot, term) => angebot.Info2.Contains(term) },
            { FilterType.AdrBemerkung, (angebot, term) => angebot.Info3.Contains(term) },
            { FilterType.BenutzerId, (angebot, term) => angebot.BenutzerId.Contains(term) },
            { FilterType.Abteilung, (angebot, term) => angebot.Abteilung.Bezeichnung.Contains(term) },
            { FilterType.Kategorie, (angebot, term) => angebot.Kategorie.Contains(term) },
            { FilterType.Bemerkung, (angebot, term) => angebot.Bemerkung.Contains(term) },
            { FilterType.SachbeabeiterName, (angebot, term) => angebot.SachBearb.Contains(term) }
        };

    #endregion

    public VorgangSucheAngebotService(
        ILogger<VorgangSucheAngebotService> logger,
        IRechtService rechtService,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IStatusService statusService) : base(logger,
        rechtService,
        mapperConfigurationFactory)
    {
        _statusService = statusService;
    }

    #region IVorgangsSucheService

    /// <summary>
    /// Aggregate adds one Where per term, so the fields inside a term are combined with OR and the
    /// terms with AND: for "Meier" and "Berlin", an offer is kept only if each word appears in some
    /// field, not necessarily the same one. With no terms, the query comes back unchanged. There is
    /// no awaited work, so the result is wrapped with Task.FromResult.
    /// </summary>
    protected override Task<IQueryable<Angebot>> BaueAbfrageAsync(IQueryable<Angebot> query,
        DtoVorgangSucheBase suche) =>
        Task.FromResult(
            suche.Begriffe
                .Aggregate(query,
                    (current, term) =>
                        current.Where(a =>
                            a.AngebotsNr.Contains(term) ||
                            a.Betreff.Contains(term) ||
                            a.AuftrNr.Contains(term) ||
                            a.AngAdresse.Contains(term) ||
                            a.Adresse.Name.Contains(term) ||
                            a.Adresse.Strasse.Contains(term) ||
                            a.Adresse.Ort.PLZ.Contains(term) ||
                            a.Adresse.Ort.Ort.Contains(term) ||
                            a.Info1.Contains(term) ||
                            a.Info2.Contains(term) ||
                            a.Info3.Contains(term) ||
                            a.BenutzerId.Contains(term) ||
                            a.Abteilung.Bezeichnung.Contains(term) ||
                            a.Kategorie.Contains(term) ||
                            a.Bemerkung.Contains(term) ||
                            a.SachBearb.Contains(term))));

    /// <summary>
    /// Offer numbers are strings, so they sort as text ("10" comes before "9").
    /// </summary>
    protected override Expression<Func<Angebot, string>> SortKriterium =>
        a => a.AngebotsNr;

    /// <summary>
    /// Datum comes from the creation date, AdrNrGes from the offer address, and Auftragsnummer from
    /// the project number. Status is the main status text that the status service derives from
    /// offer type and offer status together.
    /// </summary>
    protected override void CreateZusaetzlichesMapping(IMappingExpression<Angebot, DtoVorgangSucheErgebnisAngebot> mappingExpression, Bezugsziel bezugsziel, LookupType lookupType)
    {
        mappingExpression
            .ForMember(a => a.Datum, opt =>
                opt.MapFrom(e => e.Erstellungsdatum))
            .ForMember(a => a.AdrNrGes, opt =>
                opt.MapFrom(e => e.AngAdresse))
            .ForMember(a => a.Auftragsnummer, opt =>
                opt.MapFrom(e => e.ProjektNr))
            .ForMember(a => a.Status, opt => opt.MapFrom(e => _statusService.GetHauptstatusText(e.AngArt, e.AngStatus))
            );

        // For any target other than the archive, only the four members above are added.
        if (bezugsziel != Bezugsziel.Archiv) return;

        // For archive targets, the offer number becomes the reference number, and the reference
        // type is fixed at -100 for every row.
        mappingExpression
            .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.AngebotsNr))
            .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => -100));
    }

    #endregion
}
