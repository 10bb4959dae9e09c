/*
 * Reads, filters, saves, reprices and deletes maintenance contracts kept in one WartungVertraege
 * set whose rows are subtyped per Anlagenart, and builds print records for them. Each public
 * method checks the Vertr_Menue_Vertrag right at the level it needs, directly or through the
 * method it calls, except LoadVertragSelektsAsync and CountVetraegeWithFilterAsync, which check
 * none. Most reads pass an IQueryable to the private LoadVertraegeAsync, which orders by Beginn
 * descending and projects to DtoVertrag through the MapWartungVertraege configuration. The print
 * path gathers records for the three Anlagenart values and then patches addresses, devices and
 * positions onto the combined list. CreateMapper and MapAnlage build the per-Anlagenart mapping
 * onto DtoVertragDruckInfo, flattening the subtype's Anlage navigation into columns.
 */
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen.VertragDruck;
using Alvedor.Api.Service.Enums.Nummernkreis;
using Alvedor.Api.Service.Enums.Wartungswesen.VertragDruck;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Nummernkreis.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen;

/// <summary>
/// Wartungsverträge (neues Wartungswesen) der Einzel-, Gruppen- und Rahmenanlagen: laden, speichern, löschen und drucken.
/// </summary>
internal partial class WartungVertragService : IWartungVertragService
{
    /// <summary>
    /// Injected collaborators are assigned once in the constructor and are readonly; _ctx is the EF
    /// Core context through which every query and save in this class runs.
    /// </summary>
    private readonly ILogger<WartungVertragService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IRechtService _rechtService;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IBenutzerContext _benutzerContext;
    private readonly ILicenseConnector _licenseConnector;
    private readonly INummernkreisService _nummernkreisService;
    private readonly IVertragStatusHelper _vertragStatusHelper;

    public WartungVertragService(ILogger<WartungVertragService> logger, IAlvedorContext ctx, IRechtService rechtService,
        IMapperConfigurationFactory mapperConfigurationFactory, IBenutzerContext benutzerContext, ILicenseConnector licenseConnector,
        INummernkreisService nummernkreisService, IVertragStatusHelper vertragStatusHelper)
    {
        _logger = logger;
        _ctx = ctx;
        _rechtService = rechtService;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _benutzerContext = benutzerContext;
        _licenseConnector = licenseConnector;
        _nummernkreisService = nummernkreisService;
        _vertragStatusHelper = vertragStatusHelper;
    }

    /// <summary>
    /// Returns every contract of one Anlage number and Anlagenart, newest Beginn first; an unknown
    /// number yields an empty list, not an exception.
    /// </summary>
    public async Task<IEnumerable<DtoVertrag>> LoadVertraegeAsync(string anlagenNr, Anlagenart art)
    {
        _logger.LogTrace("{Method} ({anlagenNr}, {art})", nameof(LoadVertraegeAsync), anlagenNr, art);
        await _rechtService.EnsureZugriffAsync(Recht.Vertr_Menue_Vertrag, RechtLevel.Lesen);

        return await LoadVertraegeAsync(_ctx.WartungVertraege.Where(v => v.AnlagenNummer == anlagenNr && v.Anlagenart == art));
    }

    /// <summary>
    /// Takes the first entry of LoadAktiveVertraegeAsync, so it returns the active contract with
    /// the latest Beginn, or null when none is active.
    /// </summary>
    public async Task<DtoVertrag> LoadAktiverVertragAsync(string anlagenNr, Anlagenart art)
        => (await LoadAktiveVertraegeAsync(anlagenNr, art)).FirstOrDefault();

    /// <summary>
    /// Active contracts are filtered in memory after the full load, so the right check of
    /// LoadVertraegeAsync still applies; the re-sort by Beginn descending keeps the newest first.
    /// </summary>
    public async Task<IEnumerable<DtoVertrag>> LoadAktiveVertraegeAsync(string anlagenNr, Anlagenart art)
        => (await LoadVertraegeAsync(anlagenNr, art)).Where(v => v.VertragAktiv).OrderByDescending(v => v.Beginn).ToList();

    /// <summary>
    /// Projects the filtered contracts in one query, then loads the matching WartungAnlagen rows in
    /// one further query and copies six Anlage fields onto each single-Anlage result.
    /// </summary>
    public async Task<IEnumerable<DtoVertragAnlage>> LoadVertraegeFilterAsync(DtoVertragFilter filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadVertraegeFilterAsync), filter);
        await _rechtService.EnsureZugriffAsync(Recht.Vertr_Menue_Vertrag, RechtLevel.Lesen);

        var mapperConfiguration = _mapperConfigurationFactory.Create(cfg => cfg.MapWartungVertraege());
        var vertraege = await BaueAbfrage(_ctx.WartungVertraege, filter).ProjectTo<DtoVertrag>(mapperConfiguration).ToListAsync();

        // Only Anlagenart.Anlage contracts are enriched, so group and frame results keep these
        // Anlage fields unset; Distinct keeps the IN list short when several contracts share one
        // Anlage.
        var anlagenNummern = vertraege.Where(v => v.Anlagenart == Anlagenart.Anlage).Select(v => v.AnlagenNummer).Distinct().ToList();
        // ToDictionaryAsync throws when two loaded WartungAnlagen rows share an AnlagenNr, so this
        // relies on AnlagenNr being unique in that set.
        var anlagen = await _ctx.WartungAnlagen.Where(a => anlagenNummern.Contains(a.AnlagenNr)).ToDictionaryAsync(a => a.AnlagenNr);
        // The DtoVertrag-to-DtoVertragAnlage mapper is built once here and reused for every row
        // below.
        var anlageMapper = _mapperConfigurationFactory.CreateMap<DtoVertrag, DtoVertragAnlage>().CreateMapper();

        return vertraege.Select(v =>
        {
            var vertragAnlage = anlageMapper.Map<DtoVertragAnlage>(v);
            // A contract whose Anlage row was not found is still returned, just without these six
            // fields.
            if (v.Anlagenart == Anlagenart.Anlage && anlagen.TryGetValue(v.AnlagenNummer, out var anlage))
            {
                vertragAnlage.AnlagenSelekt = anlage.Selekt;
                vertragAnlage.AnlagenBezeichnung = anlage.Bezeichnung;
                vertragAnlage.AnlagenAdresseAnlageKuerzel = anlage.AdresseAnlageKuerzel;
                vertragAnlage.AnlagenAdresseRechnungKuerzel = anlage.AdresseRechnungKuerzel;
                vertragAnlage.AnlagenStandort = anlage.AnlagenOrt;
                vertragAnlage.AnlagenBrennstoffart = anlage.Brennstoffart;
            }

            return vertragAnlage;
        }).ToList();
    }

    /// <summary>
    /// Matches only AnlagenNummer, so contracts of every Anlagenart with that number are returned;
    /// duplicate numbers in the input collapse through Distinct, and an empty input gives an empty
    /// result.
    /// </summary>
    public async Task<IEnumerable<DtoVertrag>> LoadAnlagenVertraegeAsync(IList<DtoAnlageInfo> anlagen)
    {
        _logger.LogTrace("{Method} ({anlagen})", nameof(LoadAnlagenVertraegeAsync), anlagen);
        await _rechtService.EnsureZugriffAsync(Recht.Vertr_Menue_Vertrag, RechtLevel.Lesen);

        var anlagenNummern = anlagen.Select(a => a.Anlagennummer).Distinct().ToList();
        return await LoadVertraegeAsync(_ctx.WartungVertraege.Where(v => anlagenNummern.Contains(v.AnlagenNummer)));
    }

    /// <summary>
    /// Inserts when Id is 0 and updates otherwise, returning the stored Id; the DTO passes
    /// EnsureIntegrity and ResolveVertragStatus before the lock is taken, so both see the caller's
    /// values.
    /// </summary>
    public async Task<int> SaveVertragAsync(DtoVertrag vertrag)
    {
        _logger.LogTrace("{Method} ({vertrag})", nameof(SaveVertragAsync), vertrag);
        await _rechtService.EnsureZugriffAsync(Recht.Vertr_Menue_Vertrag, RechtLevel.Schreiben);

        _vertragStatusHelper.EnsureIntegrity(vertrag);
        _vertragStatusHelper.ResolveVertragStatus(vertrag);

        // Creating or loading the entity, copying fields and SaveChangesAsync all run while
        // holding the lock from Lock.LockAsync, which the using block releases on exit, also when
        // an exception leaves it.
        using (await Lock.LockAsync())
        {
            WartungVertraege entity;
            // Id 0 marks a new contract; the entity subtype follows Anlagenart, and any value
            // other than Gruppe or Rahmen creates a single-Anlage contract.
            if (vertrag.Id == 0)
            {
                entity = vertrag.Anlagenart switch
                {
                    Anlagenart.Gruppe => new WartungVertraegeGruppenanlage(),
                    Anlagenart.Rahmen => new WartungVertraegeRahmenanlage(),
                    _ => new WartungVertraegeAnlage(),
                };
                // A null or empty VertragsNr draws the next number of the WartungsvertragWwNeu
                // range; a number already given is kept unchanged.
                entity.VertragsNr = string.IsNullOrEmpty(vertrag.VertragsNr)
                    ? await _nummernkreisService.GetNextVorgangsNummerAsync(VorgangsArt.WartungsvertragWwNeu)
                    : vertrag.VertragsNr;
                entity.ErfasstDatum = DateTime.Now;
                entity.ErfasstUser = _benutzerContext.Anmeldekuerzel;
                _ctx.WartungVertraege.Add(entity);
            }
            else
            {
                // An unknown Id throws AlvedorDataException before anything is changed or saved.
                entity = await _ctx.WartungVertraege.FirstOrDefaultAsync(v => v.Id == vertrag.Id)
                         ?? throw new AlvedorDataException($"Vertrag mit der VertragId {vertrag.Id} konnte nicht gefunden werden.");
                entity.GeaendertDatum = DateTime.Now;
                entity.GeaendertUser = _benutzerContext.Anmeldekuerzel;
            }

            // Runs for both new and existing entities, after the audit fields are set and before
            // SaveChangesAsync.
            SetStandardVertragsEntitys(vertrag, entity);

            try
            {
                // A DbUpdateException is rethrown as AlvedorInvalidOperationException naming the
                // contract number, with the original as inner exception; other exceptions pass
                // through unchanged.
                await _ctx.SaveChangesAsync();
            }
            catch (DbUpdateException ex)
            {
                throw new AlvedorInvalidOperationException($"Vertrag {entity.VertragsNr} konnte nicht gespeichert werden.", ex);
            }

            // For a new entity EF Core fills the generated Id during SaveChangesAsync, so it is
            // read only after the save.
            return entity.Id;
        }
    }

    /// <summary>
    /// Changes only the amount and its audit fields, without the status checks that
    /// SaveVertragAsync runs.
    /// </summary>
    public async Task SaveVertragBetragAsync(int vertragId, decimal betrag)
    {
        _logger.LogTrace("{Method} ({vertragId}, {betrag})", nameof(SaveVertragBetragAsync), vertragId, betrag);
        await _rechtService.EnsureZugriffAsync(Recht.Vertr_Menue_Vertrag, RechtLevel.Schreiben);

        var vertrag = await _ctx.WartungVertraege.FirstOrDefaultAsync(v => v.Id == vertragId)
                      ?? throw new AlvedorDataException($"Vertrag mit der VertragId {vertragId} konnte nicht gefunden werden.");
        // The old amount moves to BetragZuvor before Betrag is overwritten; setting 100 and then
        // 120 leaves BetragZuvor 100 and Betrag 120.
        vertrag.BetragZuvor = vertrag.Betrag;
        vertrag.Betrag = betrag;
        vertrag.LetztePreisAenderung = DateTime.Now;
        vertrag.GeaendertDatum = DateTime.Now;
        vertrag.GeaendertUser = _benutzerContext.Anmeldekuerzel;
        await _ctx.SaveChangesAsync();
    }

    /// <summary>
    /// Needs the Loeschen level; an unknown Id throws AlvedorDataException before the interval
    /// check runs.
    /// </summary>
    public async Task DeleteVertragAsync(int vertragId)
    {
        _logger.LogTrace("{Method} ({vertragId})", nameof(DeleteVertragAsync), vertragId);
        await _rechtService.EnsureZugriffAsync(Recht.Vertr_Menue_Vertrag, RechtLevel.Loeschen);

        var vertrag = await _ctx.WartungVertraege.FirstOrDefaultAsync(v => v.Id == vertragId)
                      ?? throw new AlvedorDataException($"Vertrag mit der VertragId {vertragId} konnte nicht gefunden werden.");
        // A contract still referenced by any WartungIntervalle row through VertragsId is refused,
        // and nothing is removed.
        if (await _ctx.WartungIntervalle.AnyAsync(i => i.VertragsId == vertragId))
        {
            throw new AlvedorInvalidOperationException($"Der Vertrag {vertrag.VertragsNr} hat Wartungsintervalle und kann nicht gelöscht werden.");
        }

        _ctx.WartungVertraege.Remove(vertrag);
        await _ctx.SaveChangesAsync();
    }

    /// <summary>
    /// Returns each distinct Selekt value that is neither null nor empty across all contracts,
    /// sorted ascending by the database; no right check is made here.
    /// </summary>
    public async Task<IEnumerable<string>> LoadVertragSelektsAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadVertragSelektsAsync));

        return await _ctx.WartungVertraege
            .Where(v => v.Selekt != null && v.Selekt != string.Empty)
            .Select(v => v.Selekt)
            .Distinct()
            .OrderBy(s => s)
            .ToListAsync();
    }

    /// <summary>
    /// Collects print records for single, group and frame contracts in that order, then patches the
    /// combined list.
    /// </summary>
    public async Task<IEnumerable<DtoVertragDruckInfo>> LoadVertragDruckInfosAsync(DtoVertragDruckParams vertragDruckParams)
    {
        _logger.LogTrace("{Method} ({vertragDruckParams})", nameof(LoadVertragDruckInfosAsync), vertragDruckParams);
        await _rechtService.EnsureZugriffAsync(Recht.Vertr_Menue_Vertrag, RechtLevel.Lesen);

        var alleInfos = new List<DtoVertragDruckInfo>();
        // Each Anlagenart gets its own pass because each subtype reaches its Anlage through a
        // different navigation, as mapped in CreateMapper.
        foreach (var anlagenart in new[] { Anlagenart.Anlage, Anlagenart.Gruppe, Anlagenart.Rahmen })
        {
            alleInfos.AddRange(await LoadVertragDruckInfosAsync(anlagenart, vertragDruckParams));
        }

        // The three patch steps run only after all three kinds are collected, and in this order.
        await PatchAdressenAsync(alleInfos);
        await PatchGeraeteAsync(alleInfos);
        await PatchPositionenAsync(alleInfos);
        return alleInfos;
    }

    /// <summary>
    /// Reuses the ordered projection with an Id filter; a missing Id throws AlvedorDataException
    /// instead of returning null.
    /// </summary>
    public async Task<DtoVertrag> LoadVertragByIdAsync(int vertragId)
    {
        _logger.LogTrace("{Method} ({vertragId})", nameof(LoadVertragByIdAsync), vertragId);
        await _rechtService.EnsureZugriffAsync(Recht.Vertr_Menue_Vertrag, RechtLevel.Lesen);

        return (await LoadVertraegeAsync(_ctx.WartungVertraege.Where(v => v.Id == vertragId))).FirstOrDefault()
               ?? throw new AlvedorDataException($"Vertrag mit der VertragId {vertragId} konnte nicht gefunden werden.");
    }

    /// <summary>
    /// Counts contracts passing WhereVertragAktiv, WhereFaellig with letzterTagFaelligkeitsMonat
    /// and WhereSelekt; Rechnungszyklus and AbteilungsNr restrict only when not null. No right
    /// check is made here.
    /// </summary>
    public async Task<DtoValue<int>> CountVetraegeWithFilterAsync(DateTime letzterTagFaelligkeitsMonat, int? rechnungszyklus, int? abteilungsNr, string? selekt)
    {
        _logger.LogTrace("{Method} ({faelligkeit}, {rechnungszyklus}, {abteilungsNr}, {selekt})", nameof(CountVetraegeWithFilterAsync),
            letzterTagFaelligkeitsMonat, rechnungszyklus, abteilungsNr, selekt);

        var query = _ctx.WartungVertraege.WhereVertragAktiv().WhereFaellig(letzterTagFaelligkeitsMonat).WhereSelekt(selekt);
        if (rechnungszyklus != null) query = query.Where(v => v.Rechnungszyklus == rechnungszyklus);
        if (abteilungsNr != null) query = query.Where(v => v.AbteilungsNr == abteilungsNr);

        // CountAsync runs the count in the database, so no contract rows are loaded.
        return new DtoValue<int> { Value = await query.CountAsync() };
    }

    /// <summary>
    /// Makes no right check of its own, so each public caller checks first; ordering is applied
    /// before ProjectTo so it runs in SQL, and ProjectTo selects only the columns the
    /// MapWartungVertraege map needs.
    /// </summary>
    private async Task<IEnumerable<DtoVertrag>> LoadVertraegeAsync(IQueryable<WartungVertraege> query)
    {
        var mapperConfiguration = _mapperConfigurationFactory.Create(cfg => cfg.MapWartungVertraege());
        return await query.OrderByDescending(v => v.Beginn).ProjectTo<DtoVertrag>(mapperConfiguration).ToListAsync();
    }

    /// <summary>
    /// Mapping eines Vertrags der Anlagenart auf die Druckinfo; der Empfänger bestimmt, welche Adresse angeschrieben wird.
    /// </summary>
    private IConfigurationProvider CreateMapper(Anlagenart anlagenart, string stadt, Empfaenger empfaenger) =>
        _mapperConfigurationFactory.Create(cfg =>
        {
            // MemberList.None turns off AutoMapper's unmapped-member validation, so destination
            // members not listed stay at their defaults; DatumsOrt joins stadt with today's date
            // as dd.MM.yyyy, and Positionen and Geraete are ignored, so this projection never
            // fills them.
            var map = cfg.CreateMap<WartungVertraege, DtoVertragDruckInfo>(MemberList.None)
                .ForMember(d => d.VertragId, o => o.MapFrom(v => v.Id))
                .ForMember(d => d.AnlageNummer, o => o.MapFrom(v => v.AnlagenNummer))
                .ForMember(d => d.Art, o => o.MapFrom(v => v.Anlagenart))
                .ForMember(d => d.Vertragsdatum, o => o.MapFrom(v => v.Datum))
                .ForMember(d => d.VertragsBeginn, o => o.MapFrom(v => v.Beginn))
                .ForMember(d => d.VertragsEnde, o => o.MapFrom(v => v.Ende))
                .ForMember(d => d.Rechnungszyklus, o => o.MapFrom(v => v.Rechnungszyklus.ToString()))
                .ForMember(d => d.DruckenMonat, o => o.MapFrom(v => v.Rechnungsmonat.ToString()))
                .ForMember(d => d.DatumLetzteRechnung, o => o.MapFrom(v => v.LetzteRechnung))
                .ForMember(d => d.Erhoehungsart, o => o.MapFrom(v => v.ErhoehungsArt))
                .ForMember(d => d.ErhoehungIntervall, o => o.MapFrom(v => v.IntervalErhoehung))
                .ForMember(d => d.ErhoehungWert, o => o.MapFrom(v => v.Erhoehung))
                .ForMember(d => d.NaechsteErhoehung, o => o.MapFrom(v => v.NaechstePreisErhoehung))
                .ForMember(d => d.VertragBetreff, o => o.MapFrom(v => v.Bezeichnung))
                .ForMember(d => d.VertragBeschreibung, o => o.MapFrom(v => v.Beschreibung))
                .ForMember(d => d.VertragNummer, o => o.MapFrom(v => v.VertragsNr))
                .ForMember(d => d.VertragsText, o => o.MapFrom(v => v.Text))
                .ForMember(d => d.DatumsOrt, o => o.MapFrom(v => stadt + ", " + DateTime.Today.ToString("dd.MM.yyyy")))
                .ForMember(d => d.Positionen, o => o.Ignore())
                .ForMember(d => d.Geraete, o => o.Ignore());

            // Each case casts the contract to its subtype to reach Anlage, so the resulting map
            // fits only a query limited to that Anlagenart.
            switch (anlagenart)
            {
                case Anlagenart.Gruppe:
                    // A group contract passes the same Anlage as both the general and the physical
                    // Anlage.
                    MapAnlage(map, v => ((WartungVertraegeGruppenanlage)v).Anlage, v => ((WartungVertraegeGruppenanlage)v).Anlage, empfaenger);
                    break;
                case Anlagenart.Rahmen:
                    // A frame contract passes null for the physical Anlage, so every field read
                    // through PhysischesFeld maps to null.
                    MapAnlage(map, v => ((WartungVertraegeRahmenanlage)v).Anlage, null, empfaenger);
                    break;
                // Any other Anlagenart, Anlage included, uses the single-Anlage subtype, and only
                // this case also maps AnlagenBrennstoffart.
                default:
                    MapAnlage(map, v => ((WartungVertraegeAnlage)v).Anlage, v => ((WartungVertraegeAnlage)v).Anlage, empfaenger);
                    map.ForMember(d => d.AnlagenBrennstoffart, o => o.MapFrom(v => ((WartungVertraegeAnlage)v).Anlage.Brennstoffart));
                    break;
            }
        });

    /// <param name="physischeAnlage">Die Anlage als physische Anlage (Einzel-/Gruppenanlage), bei Rahmenanlagen null.</param>
    private static void MapAnlage(IMappingExpression<WartungVertraege, DtoVertragDruckInfo> map, Expression<Func<WartungVertraege, AnlageBase>> anlage,
        Expression<Func<WartungVertraege, PhysicalAnlageBase>> physischeAnlage, Empfaenger empfaenger)
    {
        // Feld composes the given AnlageBase selector with the anlage selector; LinqKit's Invoke
        // and Expand inline both into one expression over WartungVertraege that EF Core can
        // translate, so Feld(a => a.Selekt) for a group contract becomes v =>
        // ((WartungVertraegeGruppenanlage)v).Anlage.Selekt.
        Expression<Func<WartungVertraege, string>> Feld(Expression<Func<AnlageBase, string>> feld)
            => ((Expression<Func<WartungVertraege, string>>)(v => feld.Invoke(anlage.Invoke(v)))).Expand();
        // PhysischesFeld composes the same way for PhysicalAnlageBase members, but returns a
        // constant-null expression when physischeAnlage is null.
        Expression<Func<WartungVertraege, string>> PhysischesFeld(Expression<Func<PhysicalAnlageBase, string>> feld)
            => physischeAnlage == null ? _ => null : ((Expression<Func<WartungVertraege, string>>)(v => feld.Invoke(physischeAnlage.Invoke(v)))).Expand();

        // AdresseEmpfaengerKuerzel follows empfaenger: Rechnung and Eigentuemer read the general
        // Anlage, the other listed values read the physical one and so stay null for frame
        // contracts, and any unlisted value falls back to AdresseAnlageKuerzel.
        map.ForMember(d => d.AdresseRechnungKuerzel, o => o.MapFrom(Feld(a => a.AdresseRechnungKuerzel)))
            .ForMember(d => d.AdresseAnlageKuerzel, o => o.MapFrom(PhysischesFeld(a => a.AdresseAnlageKuerzel)))
            .ForMember(d => d.AdressePaechterKuerzel, o => o.MapFrom(PhysischesFeld(a => a.AdressePaechterKuerzel)))
            .ForMember(d => d.AnlageOrt, o => o.MapFrom(PhysischesFeld(a => a.AnlagenOrt)))
            .ForMember(d => d.AnlagenSelekt, o => o.MapFrom(Feld(a => a.Selekt)))
            .ForMember(d => d.AnlageRufname, o => o.MapFrom(Feld(a => a.Bezeichnung)))
            .ForMember(d => d.AnlageBenutzerfeld1, o => o.MapFrom(Feld(a => a.Benutzerfeld1)))
            .ForMember(d => d.AnlageBenutzerfeld2, o => o.MapFrom(Feld(a => a.Benutzerfeld2)))
            .ForMember(d => d.AnlageBenutzerfeld3, o => o.MapFrom(Feld(a => a.Benutzerfeld3)))
            .ForMember(d => d.AnlageBenutzerfeld4, o => o.MapFrom(Feld(a => a.Benutzerfeld4)))
            .ForMember(d => d.AnlageBenutzerfeld5, o => o.MapFrom(Feld(a => a.Benutzerfeld5)))
            .ForMember(d => d.AnlageBenutzerfeld6, o => o.MapFrom(Feld(a => a.Benutzerfeld6)))
            .ForMember(d => d.AnlageBenutzerfeld7, o => o.MapFrom(Feld(a => a.Benutzerfeld7)))
            .ForMember(d => d.AnlageBenutzerfeld8, o => o.MapFrom(Feld(a => a.Benutzerfeld8)))
            .ForMember(d => d.AnlageBenutzerfeld9, o => o.MapFrom(Feld(a => a.Benutzerfeld9)))
            .ForMember(d => d.AnlageBenutzerfeld10, o => o.MapFrom(Feld(a => a.Benutzerfeld10)))
            .ForMember(d => d.AdresseEmpfaengerKuerzel, o => o.MapFrom(empfaenger switch
            {
                Empfaenger.Rechnung => Feld(a => a.AdresseRechnungKuerzel),
                Empfaenger.Eigentuemer => Feld(a => a.AdresseEigentuemerKuerzel),
                Empfaenger.Mieter => PhysischesFeld(a => a.AdresseMieterKuerzel),
                Empfaenger.Hausverwalter => PhysischesFeld(a => a.AdresseHausverwalterKuerzel),
                Empfaenger.Hausmeister => PhysischesFeld(a => a.AdresseHausmeisterKuerzel),
                Empfaenger.Paechter => PhysischesFeld(a => a.AdressePaechterKuerzel),
                _ => PhysischesFeld(a => a.AdresseAnlageKuerzel),
            }));
    }
}
