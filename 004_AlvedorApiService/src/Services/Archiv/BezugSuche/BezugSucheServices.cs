/*
 * Turns an archive reference string into a DtoArchivBezug by looking it up in one entity set. Each
 * concrete service names the Bezugsart values it serves in LookupType, filters its entities in
 * BaueAbfrageAsync, and passes an ArchivBezugEntityMapping whose expressions the base class turns
 * into an AutoMapper map. GetBezugAsync builds that map, projects the filtered query to the DTO,
 * and takes the first row or throws AlvedorDataException. It then lets the subclass adjust the
 * result in PatchZusatzInfos and drops WeitereBezuege entries that have no number.
 * BezugSucheService answers its kinds without any database access.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Preisspiegel;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Services.Archiv.BezugSuche.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model.Values.Wartungswesen;
using LinqKit;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Alvedor.Api.Model.Entities.Wartungswesen;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

/// <summary>
/// Passes an empty mapping, so the members with an empty-string fallback in GetBezugAsync
/// (HauptBezug1Nummer, HauptBezug2Nummer, Hauptadresse1 to 3) come out as empty strings.
/// </summary>
internal class BezugSuchePersonalService(ILogger<BezugSuchePersonalService> logger, IAlvedorContext context,
    IMapperConfigurationFactory mapperConfigurationFactory) : BezugSucheServiceBase<Personal>(logger, context, mapperConfigurationFactory, 
    new()) {
    protected override Bezugsart[] LookupType => [Bezugsart.Personal];

    protected override IQueryable<Personal> BaueAbfrageAsync(IQueryable<Personal> query, string bezug) {
        // The number is formatted as text before it is compared, so PersonalNr 42 matches "42" but
        // not "042".
        return query.Where(p => $"{p.PersonalNr}" == bezug);
    }
}

internal class BezugSuchePreisspiegelService(ILogger<BezugSuchePreisspiegelService> logger, IAlvedorContext context,
    IMapperConfigurationFactory mapperConfigurationFactory) : BezugSucheServiceBase<PsProjekt>(logger, context, mapperConfigurationFactory, 
    new()) {
    protected override Bezugsart[] LookupType => [Bezugsart.Preisspiegel];

    protected override IQueryable<PsProjekt> BaueAbfrageAsync(IQueryable<PsProjekt> query, string bezug) {
        // Id is formatted as text for the comparison, the same way as PersonalNr in the personnel
        // lookup.
        return query.Where(p => $"{p.Id}" == bezug);
    }
}

/// <summary>
/// Projects are mapped with a fixed Projekt process kind and their ProjNr as the process number.
/// The project, invoice and builder-owner addresses fill Hauptadresse1 to 3.
/// </summary>
internal class BezugSucheProjektService(ILogger<BezugSucheProjektService> logger, IAlvedorContext context,
    IMapperConfigurationFactory mapperConfigurationFactory) : BezugSucheServiceBase<Projekt>(logger, context, mapperConfigurationFactory, 
    new() {
        HauptVorgangArt = r => Hauptbezugsart.Projekt, HauptVorgangNummer = r => r.ProjNr, 
        Hauptadresse1 = r => r.ProjAdr, Hauptadresse2 = r => r.RechAdr!, Hauptadresse3 = r => r.BauHrAdr!
    }) {
    protected override Bezugsart[] LookupType => [Bezugsart.Projekt];

    protected override IQueryable<Projekt> BaueAbfrageAsync(IQueryable<Projekt> query, string bezug) {
        // The match is an exact string comparison with no trimming or case handling.
        return query.Where(p => p.ProjNr == bezug);
    }
}

/// <summary>
/// Sets the maintenance process kind and fixes HVorgangsArtWartung to Rahmenanlage for every row.
/// The owner and invoice address abbreviations become Hauptadresse1 and 2.
/// </summary>
internal class BezugSucheRahmenanlageV2(ILogger<BezugSucheWartungsanlage> logger, IAlvedorContext context,
    IMapperConfigurationFactory mapperConfigurationFactory) : BezugSucheServiceBase<WartungRahmenanlage>(logger, context, 
    mapperConfigurationFactory, new() {
        HauptVorgangArt = _ => Hauptbezugsart.Wartung, HauptVorgangNummer = w => w.AnlagenNr, Hauptadresse1 = w => w.AdresseEigentuemerKuerzel,
        Hauptadresse2 = w => w.AdresseRechnungKuerzel, HVorgangsArtWartung = _ => Anlagenart.Rahmenanlage
    }) {
    protected override Bezugsart[] LookupType => [Bezugsart.Rahmenanlage];

    protected override IQueryable<WartungRahmenanlage> BaueAbfrageAsync(IQueryable<WartungRahmenanlage> query, string bezug) {
        return query.Where(w => w.AnlagenNr == bezug);
    }

    // Only writes a trace entry and adds no member maps, so the base projection is used unchanged.
    protected override void CreateZusaetzlichesMapping(IMappingExpression<WartungRahmenanlage, DtoArchivBezug> mappingExpression,
        string bezug) {
        Logger.LogTrace("{Method} ({mappingExpression}, {bezug})", nameof(CreateZusaetzlichesMapping), mappingExpression, bezug);
    }
}

internal class BezugSucheRechnungService(ILogger<BezugSucheRechnungService> logger, IAlvedorContext context,
    IMapperConfigurationFactory mapperConfigurationFactory) : BezugSucheServiceBase<Rechnung>(logger, context, mapperConfigurationFactory, 
    new () {
        HauptVorgangArt = m => m.RechArt == "P" ? Hauptbezugsart.Projekt : m.RechArt == "K" ? Hauptbezugsart.Kunde : m.RechArt == "V" || m.RechArt == "W" ? Hauptbezugsart.Wartung : Hauptbezugsart.NichtZugeordnet,
        HauptVorgangNummer = m => m.ProjNr, HauptBezug1Art = _ => Bezugsart.Rechnung_Rechnung, HauptBezug1Nummer = m => m.RechNr, 
        HauptBezug2Art = _ => Bezugsart.Rechnung_TeilRechnung, HauptBezug2Nummer = m => m.RechNr, Hauptadresse1 = m => m.AdrKuerz, 
        Hauptadresse2 = m => m.ZusAdr
    }) {
    // All three kinds use the same RechNr lookup and differ only in PatchZusatzInfos.
    protected override Bezugsart[] LookupType => [Bezugsart.Rechnung_Rechnung, Bezugsart.Rechnung_TeilRechnung, Bezugsart.Rechnung_Regie];

    protected override IQueryable<Rechnung> BaueAbfrageAsync(IQueryable<Rechnung> query, string bezug) {
        return query.Where(m => m.RechNr == bezug);
    }

    protected override Task PatchZusatzInfos(Bezugsart bezugsart, string bezug, DtoArchivBezug archivBezug) {
        Logger.LogTrace("{Method} ({bezugsart}, {bezug}, {@archivBezug})", nameof(PatchZusatzInfos), bezugsart, bezug, archivBezug);

        // Rechnung_Rechnung keeps the projection: Bezug1 is the invoice and Bezug2 is the partial
        // invoice, both with RechNr. For the other two kinds, a request such as TeilRechnung "R1"
        // yields Bezug1 TeilRechnung/"R1" and Bezug2 NichtZugeordnet with an empty number.
        switch (bezugsart) {
            case Bezugsart.Rechnung_Rechnung:
                break;
            case Bezugsart.Rechnung_Regie:
            case Bezugsart.Rechnung_TeilRechnung:
                archivBezug.HauptBezug1Art = bezugsart;
                archivBezug.HauptBezug2Art = Bezugsart.NichtZugeordnet;
                archivBezug.HauptBezug2Nummer = string.Empty;
                break;
            default:
                // Any kind outside LookupType that is routed here is treated as a configuration
                // error, not as a missing record.
                throw new AlvedorServerConfigurationException($"Bezugsart \"{bezugsart}\" im \"{nameof(BezugSucheRechnungService)}\" nicht definiert.");
        }

        return Task.CompletedTask;
    }
}

internal class BezugSucheRegieService(ILogger<BezugSucheRegieService> logger, IAlvedorContext context,
    IMapperConfigurationFactory mapperConfigurationFactory) : BezugSucheServiceBase<RegieBase>(logger, context, 
    mapperConfigurationFactory, new() {
        HauptVorgangArt = _ => Hauptbezugsart.Kunde, HauptVorgangNummer = r => r.ProjNr, Hauptadresse1 = r => r.BauHrAdr, 
        Hauptadresse2 = r => r.ProjAdr, Hauptadresse3 = r => r.RechAdr
    }) {
    // Holds a single element, the default value of Bezugsart, not a named member.
    protected override Bezugsart[] LookupType { get; } = new Bezugsart[1];

    protected override IQueryable<RegieBase> BaueAbfrageAsync(IQueryable<RegieBase> query, string bezug) {
        // Matches on ProjNr, so the reference string is the project number of the Regie record.
        return query.Where(r => r.ProjNr == bezug);
    }
}

/// <summary>
/// Serves kinds that need no lookup by echoing the request back as HauptBezug1.
/// </summary>
internal class BezugSucheService : IBezugSucheService {
    public Task<DtoArchivBezug> GetBezugAsync(Bezugsart bezugsart, string bezug, Anlagenart anlagenart = Anlagenart.Wartungsanlage) {
        // NichtZugeordnet yields an empty number, and any other kind carries bezug through
        // unchanged. The anlagenart argument is not used.
        return Task.FromResult(new DtoArchivBezug { HauptBezug1Art = bezugsart, HauptBezug1Nummer = bezugsart == Bezugsart.NichtZugeordnet ? string.Empty : bezug });
    }

    public Bezugsart[] Type { get; } = [Bezugsart.NichtZugeordnet, Bezugsart.Kunde, Bezugsart.RahmenanlageGruppe, Bezugsart.RahmenanlageTeileinheit, Bezugsart.ProjektAbschnitt, Bezugsart.WartungAnlage];
}

internal abstract class BezugSucheServiceBase<TEntity> : IBezugSucheService where TEntity : class {
    protected const string TextMieterAdresse = "Mieter-Adresse";
    protected const string TextPaechterAdresse = "Pächter-Adresse";
    protected const string TextHausmeisterAdresse = "Hausmeister-Adresse";

    protected readonly ILogger Logger;
    protected readonly IAlvedorContext Context;

    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly ArchivBezugEntityMapping<TEntity> _archivBezugEntityMapping;
    protected abstract Bezugsart[] LookupType { get; }

    protected BezugSucheServiceBase(ILogger logger, IAlvedorContext context, IMapperConfigurationFactory mapperConfigurationFactory,
        ArchivBezugEntityMapping<TEntity> archivBezugEntityMapping) {
        Logger = logger;
        Context = context;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _archivBezugEntityMapping = archivBezugEntityMapping;
    }

    /// <summary>
    /// Explicit implementation, so callers that choose a service by its kind see LookupType only
    /// through the interface.
    /// </summary>
    Bezugsart[] IBezugSucheService.Type => LookupType;

    protected abstract IQueryable<TEntity> BaueAbfrageAsync(IQueryable<TEntity> query, string bezug);

    /// <summary>
    /// Called inside the mapper configuration after the standard member maps, so an override can
    /// add maps or replace them. It also receives the current bezug.
    /// </summary>
    protected virtual void CreateZusaetzlichesMapping(IMappingExpression<TEntity, DtoArchivBezug> mappingExpression, string bezug) { }

    /// <summary>
    /// The default hook changes nothing, so the projected DTO is returned as is.
    /// </summary>
    protected virtual Task PatchZusatzInfos(Bezugsart bezugsart, string bezug, DtoArchivBezug archivBezug) {
        return Task.CompletedTask;
    }

    public async Task<DtoArchivBezug> GetBezugAsync(Bezugsart bezugsart, string bezug, Anlagenart anlagenart = Anlagenart.Wartungsanlage) {
        Logger.LogTrace("{Method} ({bezug})", nameof(GetBezugAsync), bezug);

        // The configuration is rebuilt on every call because CreateZusaetzlichesMapping may depend
        // on the bezug of that call.
        var mappingConfiguration = _mapperConfigurationFactory.Create(provider => {
            var mappingExpression = provider.CreateMap<TEntity, DtoArchivBezug>()
                .ForMember(dto => dto.HauptVorgangArt, opt => {
                    opt.MapFrom(_archivBezugEntityMapping.HauptVorgangArt);
                })
                .ForMember(dto => dto.HauptVorgangNummer, opt => {
                    opt.MapFrom(_archivBezugEntityMapping.HauptVorgangNummer);
                })
                .ForMember(dto => dto.HVorgangsArtWartung, opt => {
                    opt.MapFrom<Anlagenart?>(_archivBezugEntityMapping.HVorgangsArtWartung);
                })
                .ForMember(dto => dto.HauptBezug1Art, opt => {
                    opt.MapFrom(_archivBezugEntityMapping.HauptBezug1Art);
                })
                .ForMember(dto => dto.HauptBezug1Nummer, opt => {
                    // When the mapping leaves this expression null, the member is filled with an
                    // empty string instead.
                    opt.MapFrom(_archivBezugEntityMapping.HauptBezug1Nummer ?? (_ => string.Empty));
                })
                .ForMember(dto => dto.HauptBezug2Art, opt => {
                    opt.MapFrom(_archivBezugEntityMapping.HauptBezug2Art);
                })
                .ForMember(dto => dto.HauptBezug2Nummer, opt => {
                    opt.MapFrom(_archivBezugEntityMapping.HauptBezug2Nummer ?? (_ => string.Empty));
                })
                .ForMember(dto => dto.Hauptadresse1, opt => {
                    opt.MapFrom(_archivBezugEntityMapping.Hauptadresse1 ?? (_ => string.Empty));
                })
                .ForMember(dto => dto.Hauptadresse2, opt => {
                    opt.MapFrom(_archivBezugEntityMapping.Hauptadresse2 ?? (_ => string.Empty));
                })
                .ForMember(dto => dto.Hauptadresse3, opt => {
                    opt.MapFrom(_archivBezugEntityMapping.Hauptadresse3 ?? (_ => string.Empty));
                });

            CreateZusaetzlichesMapping(mappingExpression, bezug);
        });
            
        // AsExpandable from LinqKit lets expression invocations inside the subclass filter be
        // expanded before the query is translated.
        var query = BaueAbfrageAsync(Context.Set<TEntity>().AsExpandable(), bezug);
        // ProjectTo turns the map into the query's selection, so only the DTO columns are read.
        // With no ordering, this code does not decide which row is taken when several match. The
        // error message lists every kind, for example "Rechnung_Rechnung, Rechnung_TeilRechnung,
        // Rechnung_Regie".
        var result = await query.ProjectTo<DtoArchivBezug>(mappingConfiguration).FirstOrDefaultAsync()
            ?? throw new AlvedorDataException($"Zu dem angegebenen Bezug {string.Join(", ", LookupType)} \"{bezug}\" wurde kein Ergebnis gefunden.");

        // The patch runs before the cleanup, so any reference it leaves without a number is also
        // removed.
        await PatchZusatzInfos(bezugsart, bezug, result);
        RemoveLeereWeitereBezuege(result);

        return result;
    }

    protected void RemoveLeereWeitereBezuege(DtoArchivBezug archivBezug) {
        Logger.LogTrace("{Method} ({@archivBezug})", nameof(RemoveLeereWeitereBezuege), archivBezug);

        // Keeps only entries with a non-empty BezugNummer. The filter is a deferred LINQ Where, so
        // it is evaluated each time the sequence is enumerated.
        archivBezug.WeitereBezuege = archivBezug.WeitereBezuege.Where(s => !string.IsNullOrEmpty(s.BezugNummer));
    }
}
