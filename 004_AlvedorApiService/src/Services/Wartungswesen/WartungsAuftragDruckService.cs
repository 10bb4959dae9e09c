/*
 * Gives maintenance orders of origin Softwarepflege two uses: listing existing new ones for
 * printing, and creating the yearly ones from active contracts. Every public method first calls
 * EnsureAlvedorInternIsSetAsync, which throws before any query runs when the general-data check
 * fails. Counting and creating share one query builder, so the count reflects the installations
 * that creation would process at that moment. Created orders carry the Auftraggeber text
 * "Jahresupdate {year}", and the same text excludes those installations from later runs for that
 * Stichtag year.
 */
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen;

internal class WartungsAuftragDruckService : IWartungsAuftragDruckService
{
    private readonly ILogger<WartungsAuftragDruckService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IBenutzerContext _benutzerContext;
    private readonly IWartungAuftragService _auftragService;
    private readonly IGrunddatenService _grunddatenService;

    public WartungsAuftragDruckService(
        ILogger<WartungsAuftragDruckService> logger,
        IAlvedorContext ctx,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IBenutzerContext benutzerContext,
        IWartungAuftragService auftragService,
        IGrunddatenService grunddatenService
    )
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _benutzerContext = benutzerContext;
        _auftragService = auftragService;
        _grunddatenService = grunddatenService;
    }

    /// <summary>
    /// Returns RegieWartung entries with status Neu, origin and Anlagenart Softwarepflege and a
    /// non-empty Anlagennummer, projected to DtoAuftrag. With NurWeblizenzen set, it keeps only
    /// entries whose installation has a device with the Bauteil and Seriennummer values given
    /// below.
    /// </summary>
    public async Task<IEnumerable<DtoAuftrag>> LoadSoftwarepflegeWartungsauftraegeAsync(DtoSoftwarepflegeDruckFilter filter)
    {
        _logger.LogTrace("{Method}({filter})", nameof(LoadSoftwarepflegeWartungsauftraegeAsync), filter);
        await EnsureAlvedorInternIsSetAsync();
        // The AutoMapper configuration is built on each call and used only by ProjectTo, so the
        // mapping runs inside the database query.
        var configuration = _mapperConfigurationFactory.Create(cfg =>
        {
            Extensions.MappingExpressionExtensions.WartungExtensions.MapWartungAuftraege(cfg);
        });

        var q1 = _ctx.RegieWartung
            .Where(w => w.Herkunft == Herkunft.Softwarepflege);

        // A null Abteilung in the filter disables the department restriction instead of matching
        // entries without a department.
        var regieWartungUpdateAnlagen = q1
            .Where(w => w.AuftragStatus == RegieHauptStatus.Neu)
            .Where(w => w.Wartung)
            .Where(w => w.Anlagenart == Anlagenart.Softwarepflege)
            .Where(w => !string.IsNullOrEmpty(w.Anlagennummer))
            .Where(w =>
                filter.Abteilung == null || 
                w.Abteilungsnummer == filter.Abteilung
            );

        // Inner join: entries whose Anlagennummer has no row in WartungAnlagen are dropped even
        // when no fuel filter is given.
        var q3 = regieWartungUpdateAnlagen
            .Join(_ctx.WartungAnlagen, regieWartung => regieWartung.Anlagennummer, wartungAnlagen => wartungAnlagen.AnlagenNr,
                (rw, a) => new { rw, a });

        // A null or empty AnlagenBrennstoffart leaves the joined rows unfiltered.
        var result3 = q3.Where(x => string.IsNullOrEmpty(filter.AnlagenBrennstoffart) || x.a.Brennstoffart == filter.AnlagenBrennstoffart);

        if (!filter.NurWeblizenzen)
            return await result3.Select(x => x.rw).ProjectTo<DtoAuftrag>(configuration).ToListAsync();

        // Installation to Ebenen to Geraete joins can yield one row per matching device, so one
        // order may appear several times here.
        var q5 = result3.Join(_ctx.WartungGeraeteEbenen, rwa => rwa.a.AnlagenNr, e => e.AnlagenNummer, (rwa, e) => new { rwa, e });
        var q6 = q5.Join(_ctx.WartungGeraete, rwae => rwae.e.Id, g => g.EbeneId, (rwae, g) => new { rwae.rwa.rw, g });
        var q7 = q6.Where(x => x.g.Bauteil == "Softwareschutz" && x.g.Seriennummer == "ALVEDOR-WEB");
        // Grouping by the RegieWartung entity collapses those duplicates. For example, an order
        // whose installation has two matching devices gives two rows, which become one group and
        // one DtoAuftrag.
        var q8 = q7.GroupBy(x => x.rw);
        var result4 = await q8.Select(x => x.Key).ProjectTo<DtoAuftrag>(configuration).ToListAsync();
        return result4;
    }

    /// <summary>
    /// Runs the same query that CreateSoftwarepflegeWartungsauftraegeAsync iterates, so the count
    /// previews how many orders would be attempted.
    /// </summary>
    public async Task<int> CountCreatableSoftwarepflegeWartungsauftraegeAsync(DtoSoftwarepflegeAuftraegeErzeugenFilter filter)
    {
        _logger.LogTrace("{Method}({filter})", nameof(CountCreatableSoftwarepflegeWartungsauftraegeAsync), filter);
        await EnsureAlvedorInternIsSetAsync();
        var anlagenQuery = GetCreateSoftwarepflegeWartungsauftraegeQuery(filter);
        return await anlagenQuery.CountAsync();
    }

    public async Task<IEnumerable<DtoDataSavedResult<string, string>>> CreateSoftwarepflegeWartungsauftraegeAsync(
        DtoSoftwarepflegeAuftraegeErzeugenInfos softwarepflegeAuftragErzeugenInfos)
    {
        _logger.LogTrace("{Method}({softwarepflegeAuftragErzeugenInfos})", nameof(CreateSoftwarepflegeWartungsauftraegeAsync), softwarepflegeAuftragErzeugenInfos);
        await EnsureAlvedorInternIsSetAsync();

        var filter = softwarepflegeAuftragErzeugenInfos.Filter;

        // The two leading spaces separate the supplement from the installation's Bezeichnung when
        // the two are concatenated into ProjBezeichnung. If the supplement is null or empty, the
        // Bezeichnung stays as it is.
        if (!string.IsNullOrEmpty(softwarepflegeAuftragErzeugenInfos.BetreffErgaenzung))
        {
            softwarepflegeAuftragErzeugenInfos.BetreffErgaenzung = $"  {softwarepflegeAuftragErzeugenInfos.BetreffErgaenzung}";
        }

        var anlagenQuery = GetCreateSoftwarepflegeWartungsauftraegeQuery(filter);
        // The candidate list is read in full before any order is saved, so the set of
        // installations is fixed for the loop.
        var anlagen = await anlagenQuery.ToListAsync();
        var result = new List<DtoDataSavedResult<string, string>>();

        // Each installation is handled on its own. An exception is turned into a failure entry
        // carrying its message, and the loop carries on with the next installation, so one result
        // is returned per row in query order.
        foreach (var anlageMitVertrag in anlagen)
        {
            try
            {
                var neueAuftragsnummer = await AddSoftwarepflegeWartungsAuftragAsync(anlageMitVertrag, softwarepflegeAuftragErzeugenInfos);
                result.Add(new DtoDataSavedResult<string, string>(new DtoResultSuccess { })
                {
                    ClientKey = anlageMitVertrag.Anlage.AnlagenNr,
                    Payload = neueAuftragsnummer
                });
            }
            catch (Exception ex)
            {
                result.Add(new DtoDataSavedResult<string, string>(new DtoResultFailure(ex.Message))
                {
                    ClientKey = anlageMitVertrag.Anlage.AnlagenNr,
                });
            }
        }

        return result;
    }

    /// <summary>
    /// Builds a new order from the installation's addresses and the contract's Anlagenart, then
    /// saves it through IWartungAuftragService. Returns the order number that the save produces.
    /// </summary>
    private async Task<string> AddSoftwarepflegeWartungsAuftragAsync(
        AnlageMitVertrag anlageMitVertrag,
        DtoSoftwarepflegeAuftraegeErzeugenInfos daten
    )
    {
        _logger.LogTrace("{Method}({anlagenr})", nameof(AddSoftwarepflegeWartungsAuftragAsync), anlageMitVertrag.Anlage.AnlagenNr);

        var auftrag = new DtoAuftrag
        {
            AnlagenNummer = anlageMitVertrag.Anlage.AnlagenNr,
            ProjBezeichnung = anlageMitVertrag.Anlage.Bezeichnung + daten.BetreffErgaenzung,
            Auftraggeber = $"Jahresupdate {daten.Filter.Stichtag.Year}",
            Abteilungsnummer = anlageMitVertrag.Anlage.Abteilungsnummer,
            Anlagenart = anlageMitVertrag.Vertrag.Anlagenart,
            Herkunft = Herkunft.Softwarepflege,
            Sachbearbeiter = _benutzerContext.Anmeldekuerzel,
            StatusKey = "0|5|99",
            RechnungsAdresse = anlageMitVertrag.Anlage.AdresseRechnungKuerzel,
            LieferAdresse = anlageMitVertrag.Anlage.AdresseAnlageKuerzel,
            KommissionsAdresse = anlageMitVertrag.Anlage.AdresseAnlageKuerzel,
            Kategorie = "PF.UP",
        };

        var neueAuftragsnummer = await _auftragService.SaveAuftragAsync(auftrag, false, daten.KoArt, daten.RohstPr, daten.VerarbVoreinst);
        auftrag.Wartungsauftragsnummer = neueAuftragsnummer;

        return auftrag.Wartungsauftragsnummer;
    }

    /// <summary>
    /// Carries one contract with its installation out of the query, since anonymous types cannot be
    /// returned from the method.
    /// </summary>
    private class AnlageMitVertrag
    {
        public AnlageMitVertrag(WartungVertraege vertrag, PhysicalAnlageBase anlage)
        {
            Vertrag = vertrag;
            Anlage = anlage;
        }

        public WartungVertraege Vertrag { get; set; }
        public PhysicalAnlageBase Anlage { get; set; }
    }

    /// <summary>
    /// Joins contracts to installations by number and keeps contracts that are active on the
    /// Stichtag and have VertragZurueck set. It skips installations that already have a
    /// Softwarepflege maintenance entry for that year. Example: Stichtag 2024-03-01 accepts a
    /// contract with Beginn 2023-01-01 and no Ende, unless an entry "Jahresupdate 2024" exists for
    /// the installation.
    /// </summary>
    private IQueryable<AnlageMitVertrag> GetCreateSoftwarepflegeWartungsauftraegeQuery(DtoSoftwarepflegeAuftraegeErzeugenFilter filter)
    {
        _logger.LogTrace("{Method}({filter})", nameof(GetCreateSoftwarepflegeWartungsauftraegeQuery), filter);

        var anlagenMitVertrag = _ctx.WartungVertraege.Join(
            _ctx.WartungAnlagen,
            v => v.AnlagenNummer,
            a => a.AnlagenNr,
            (v, a) => new { Vertrag = v, Anlage = a });

        var condition1 = anlagenMitVertrag
            .Where(x => x.Vertrag.Beginn <= filter.Stichtag
                        && (x.Vertrag.Ende >= filter.Stichtag || x.Vertrag.Ende == default(DateTime?))
                        && x.Vertrag.VertragZurueck == true
                        && !_ctx.RegieWartung
                            .Where(r => r.Wartung
                                        && r.Herkunft == Herkunft.Softwarepflege
                                        && r.Auftraggeber == $"Jahresupdate {filter.Stichtag.Year}")
                            .Select(r => r.Anlagennummer)
                            .Contains(x.Anlage.AnlagenNr));

        // Optional extra bound: the contract must run at least until this date. Open-ended
        // contracts always pass.
        if (filter.VertagMindestensBis.HasValue)
            condition1 = condition1.Where(x => x.Vertrag.Ende >= filter.VertagMindestensBis || x.Vertrag.Ende == default(DateTime?));

        if (!string.IsNullOrEmpty(filter.AnlagenBrennstoffart))
            condition1 = condition1.Where(x => x.Anlage.Brennstoffart == filter.AnlagenBrennstoffart);

        var result = condition1.Select(x => new AnlageMitVertrag(x.Vertrag, x.Anlage));

        return result;
    }

    /// <summary>
    /// Loads the general-data record for the given key and throws AlvedorInvalidOperationException
    /// unless IsGrdInhaltSetAsync(1) reports true. Callers therefore stop before touching data.
    /// </summary>
    private async Task EnsureAlvedorInternIsSetAsync()
    {
        _logger.LogTrace("{Method}()", nameof(EnsureAlvedorInternIsSetAsync));

        var alvedorIntern = (await _grunddatenService.LoadAllgemeinAsync(new[] { "KWPINTERN" })).FirstOrDefault();

        if (!alvedorIntern.IsGrdInhaltSetAsync(1))
            throw new Shared.Exceptions.AlvedorInvalidOperationException("Diese Funktion steht nur ALVEDOR zur Verfügung.");
    }
}
