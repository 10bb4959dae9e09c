/*
 * Builds a paged, newest-first feed of current entries for one maintenance installation by merging
 * five sources: activities, measurement records, logbook entries, orders and appointments. The
 * public method asks each private loader for its newest offset + count rows, concatenates the
 * results, then sorts and pages the combined list in memory. Each loader checks rights first and
 * projects its rows into a subtype of DtoAktuellerEintrag, whose Datum drives the final ordering.
 * The loaders are awaited one after another on the same injected context.
 */
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Security.Contracts;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using Alvedor.Api.Service.Extensions.QueryableExtensions;

namespace Alvedor.Api.Service.Services.Wartungswesen;

internal class WartungAktuelleEintraegeService : IWartungAktuelleEintraegeService
{
    private readonly ILogger<WartungAktuelleEintraegeService> _logger;

    /// <summary>
    /// Supplies both the rights lookup for activities and the access checks that guard the other
    /// four sources.
    /// </summary>
    private readonly IRechtService _rechtService;
    private readonly IAlvedorContext _ctx;
    private readonly IBenutzerContext _benutzerContext;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    
    public WartungAktuelleEintraegeService(ILogger<WartungAktuelleEintraegeService> logger, IRechtService rechtService, IAlvedorContext ctx, IBenutzerContext benutzerContext, IMapperConfigurationFactory mapperConfigurationFactory)
    {
        _logger = logger;
        _rechtService = rechtService;
        _ctx = ctx;
        _benutzerContext = benutzerContext;
        _mapperConfigurationFactory = mapperConfigurationFactory;   
    }
    
    /// <summary>
    /// Lädt alles was eine Wartung ausmacht
    /// </summary>
    /// <param name="anlagenNr"></param>
    /// <param name="offset"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    public async Task<IEnumerable<DtoAktuellerEintrag>> LoadAktuelleEintreageAsync(string anlagenNr, int offset, int count)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {offset}, {count})", nameof(LoadAktuelleEintreageAsync), anlagenNr, offset, count);
        List<DtoAktuellerEintrag> liste = [];

        // Each source is read from its start with offset + count rows, because the requested page
        // could come entirely from one source. For offset 20 and count 10, each loader returns up
        // to 30 rows, at most 150 in total, and the sort below picks entries 21 to 30 from them.
        liste.AddRange(await LoadAktivitaetenAsync(anlagenNr, 0, offset + count));
        liste.AddRange(await LoadMessdatenAsync(anlagenNr, 0, offset + count));
        liste.AddRange(await LoadLogbuchdatenAsync(anlagenNr, 0, offset + count));
        liste.AddRange(await LoadAuftraegeAsync(anlagenNr, 0, offset + count));
        liste.AddRange(await LoadTermineAsync(anlagenNr, 0, offset + count));

        // Sorting happens in memory over the merged list. The result is a deferred LINQ sequence
        // over that list, so Skip and Take run when the caller enumerates it. Entries with equal
        // Datum keep the order in which their sources were added, because OrderByDescending is
        // stable.
        return liste.OrderByDescending(s => s.Datum).Skip(offset).Take(count);
    }

    /// <summary>
    /// Prüft das Rechten und ermittelt anschliessend das Datum worauf sortiert werden kann.
    /// </summary>
    /// <param name="anlagenNr"></param>
    /// <param name="offset"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    async Task<IEnumerable<DtoAktuellerEintragAktivitaet>> LoadAktivitaetenAsync(string anlagenNr, int offset, int count)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {offset}, {count})", nameof(LoadAktivitaetenAsync), anlagenNr,
            offset, count);
        // Both rights are requested in one call. First below throws InvalidOperationException if
        // the returned list lacks either one.
        var rechte = (await _rechtService.LoadRechteByIdsAsync([
        Recht.Wartung_Aktivitaeten,
        Recht.Wartung_AktivitaetenListeMitFremdenAnsehen])).ToList();
        
        var imKeinFallIrgendeinRecht = rechte.First(r => r.Recht == Recht.Wartung_Aktivitaeten);
        var aktivitaetDokuRecht = rechte.First(r => r.Recht == Recht.Wartung_AktivitaetenListeMitFremdenAnsehen);

        // A Deny on the activity right yields an empty list instead of an exception, so the merged
        // feed then simply has no activities.
        if (imKeinFallIrgendeinRecht.Level == RechtLevel.Deny)
        {
            return new List<DtoAktuellerEintragAktivitaet>();
        }

        // Yields the highest InfoId for each AktivitaetenId. It is used below to keep one info row
        // per activity, where the chosen row is the one with the largest id, not the latest
        // InfoDatum.
        var infosGroupByAktivitaetId = _ctx.WflowInfos.GroupBy(i => i.AktivitaetenId).Select(i => new { MaxId = i.Max(x => x.InfoId) });
    
        // Matches maintenance activities by VorgangsNr, or any activity whose VorgangsNr2 equals
        // the installation number, then narrows the set by the second right and the current user's
        // Anmeldekuerzel. The first join pairs each activity with its info rows. The second join
        // keeps only the row whose InfoId is the group maximum, so each activity appears once,
        // with that info's InfoDatum as Datum.
        var aktivitaetenQuery = _ctx.WflowAktivitaeten
            .Where(a => (a.Vorgang == AktivitaetVorgangsart.Wartung && a.VorgangsNr == anlagenNr) || a.VorgangsNr2 == anlagenNr)
            .WhereRechtAufNichtEigeneAktivtaeten(aktivitaetDokuRecht,
                _benutzerContext.Anmeldekuerzel) // auf Rechte filtern
            .Join(_ctx.WflowInfos,
                aktivitaeten => aktivitaeten.AktivitaetenId,
                infoEintraege => infoEintraege.AktivitaetenId,
                (aktivitaeten, infoEintraege) => new { aktivitaeten, infoEintraege }).Join(infosGroupByAktivitaetId, 
                t => t.infoEintraege.InfoId, maxIds => maxIds.MaxId,  (t, maxIds) => new { t, maxIds })
            .OrderByDescending(t => t.t.infoEintraege.InfoDatum)
            .Select(t => new DtoAktuellerEintragAktivitaet
            {
                Betreff = t.t.aktivitaeten.Betreff,
                AktivitaetenId = t.t.aktivitaeten.AktivitaetenId,
                Datum = t.t.infoEintraege.InfoDatum,
                Status = t.t.aktivitaeten.Status,
                User = t.t.aktivitaeten.EigentuemerId
            });

        // Skip and Take are applied in the database after the descending InfoDatum ordering.
        return await aktivitaetenQuery.Skip(offset).Take(count).ToListAsync();
    }

    async Task<IEnumerable<DtoAktuellerEintragMessdaten>> LoadMessdatenAsync(string anlagenNr, int offset, int count)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {offset}, {count})", nameof(LoadMessdatenAsync), anlagenNr, offset, count);
        
        // Unlike activities, a missing right is not turned into an empty list here; the outcome of
        // the check is left to EnsureZugriffAsync.
        await _rechtService.EnsureZugriffAsync(Recht.Wartung_Messdaten, RechtLevel.Ansehen);
        // The mapping configuration is built anew on every call. Members not listed here are left
        // to AutoMapper's name-based matching.
        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.CreateMap<global::Alvedor.Api.Model.Entities.Wartungswesen.WartungMessdaten, DtoAktuellerEintragMessdaten>()
                .ForMember(a => a.Betreff, opt => opt.MapFrom(a => a.Beschreibung))
                .ForMember(a => a.MessdatensatzId, opt => opt.MapFrom(a => a.Id))
                .ForMember(a => a.User, opt => opt.MapFrom(a => a.Benutzer));
        });

        // ProjectTo turns the mapping into a query projection, so the ordering on the DTO's Datum
        // and the paging are translated and run in the database.
        return await _ctx.WartungMessdaten.Where(m => m.AnlagenNummer == anlagenNr).ProjectTo<DtoAktuellerEintragMessdaten>(mapper)
            .OrderByDescending(m => m.Datum)
            .Skip(offset).Take(count).ToListAsync();
    }

    async Task<IEnumerable<DtoAktuellerEintragLogbuch>> LoadLogbuchdatenAsync(string anlagenNr, int offset, int count)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {offset}, {count})", nameof(LoadLogbuchdatenAsync), anlagenNr, offset, count);
        
        await _rechtService.EnsureZugriffAsync(Recht.Wartung_Messdaten, RechtLevel.Ansehen);
        // Follows the same scheme as the measurement data: Beschreibung becomes Betreff, Id
        // becomes LogbuchId and Benutzer becomes User.
        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.CreateMap<global::Alvedor.Api.Model.Entities.Wartungswesen.WartungLogbuch, DtoAktuellerEintragLogbuch>()
                .ForMember(a => a.Betreff, opt => opt.MapFrom(a => a.Beschreibung))
                .ForMember(a => a.LogbuchId, opt => opt.MapFrom(a => a.Id))
                .ForMember(a => a.User, opt => opt.MapFrom(a => a.Benutzer));
        });

        return await _ctx.WartungLogbuch.Where(m => m.AnlagenNummer == anlagenNr).ProjectTo<DtoAktuellerEintragLogbuch>(mapper)
            .OrderByDescending(m => m.Datum)
            .Skip(offset).Take(count).ToListAsync();
    }

    async Task<IEnumerable<DtoAktuellerEintragAuftrag>> LoadAuftraegeAsync(string anlagenNr, int offset, int count)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {offset}, {count})", nameof(LoadAuftraegeAsync), anlagenNr, offset, count);
        
        await _rechtService.EnsureZugriffAsync(Recht.Wartung_Auftraege, RechtLevel.Ansehen);
        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            // Datum is mapped explicitly from CreateDate, so orders sort by creation time.
            cfg.CreateMap<global::Alvedor.Api.Model.Entities.Regie.RegieWartung, DtoAktuellerEintragAuftrag>()
                .ForMember(a => a.Betreff, opt => opt.MapFrom(a => a.ProjBezeichnung))
                .ForMember(a => a.Auftragsnummer, opt => opt.MapFrom(a => a.ProjNr))
                .ForMember(a => a.Datum, opt => opt.MapFrom(a => a.CreateDate))
                .ForMember(a => a.User, opt => opt.MapFrom(a => a.SachBearb));
        });

        var q = _ctx.RegieWartung.Where(w => w.Anlagennummer == anlagenNr);
        // Orders whose Herkunft is Technikzentrale are excluded before projection.
        return await q.Where(w => w.Herkunft != Herkunft.Technikzentrale)
            .ProjectTo<DtoAktuellerEintragAuftrag>(mapper)
            .OrderByDescending(m => m.Datum)
            .Skip(offset).Take(count).ToListAsync();
    }

    async Task<IEnumerable<DtoAktuellerEintragTermin>> LoadTermineAsync(string anlagenNr, int offset, int count)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {offset}, {count})", nameof(LoadTermineAsync), anlagenNr, offset, count);
        
        await _rechtService.EnsureZugriffAsync(Recht.Wartung_Termine, RechtLevel.Ansehen);
        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            // TerminVon, the start of the appointment, serves as Datum for sorting.
            cfg.CreateMap<global::Alvedor.Api.Model.Entities.Termindaten.MontStrgTermine, DtoAktuellerEintragTermin>()
                .ForMember(a => a.Betreff, opt => opt.MapFrom(a => a.Kurzbezeichnung))
                .ForMember(a => a.TerminId, opt => opt.MapFrom(a => a.TerminId))
                .ForMember(a => a.Datum, opt => opt.MapFrom(a => a.TerminVon))
                .ForMember(a => a.User, opt => opt.MapFrom(a => a.CreateUser));
        });

        // Appointments are linked to the installation through TypNr, and only those of type
        // Wartung are taken.
        return await _ctx.MontStrgTermine.Where(w => w.TypNr == anlagenNr).Where(p => p.Typ == TerminTyp.Wartung)
            .ProjectTo<DtoAktuellerEintragTermin>(mapper)
            .OrderByDescending(m => m.Datum)
            .Skip(offset).Take(count).ToListAsync();
    }
}
