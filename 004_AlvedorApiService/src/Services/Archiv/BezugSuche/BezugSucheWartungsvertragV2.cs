/*
 * Resolves an archive reference of type Wartungsvertrag. The base class gets a mapping from the
 * contract entity to the reference fields, BaueAbfrageAsync selects the contract, and
 * PatchZusatzInfos then fills address short codes from the contract's installation. That
 * installation is looked up in one of three tables, chosen by the installation type on the
 * reference.
 */
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

/// <summary>
/// Archivbezug zu einem Wartungsvertrag (Wartungsbuch) im Wartungswesen V2: Hauptvorgang ist die Anlage des Vertrags
/// (Einzel-, Gruppen- oder Rahmenanlage); ihre Adressen werden aus der Anlage ergänzt.
/// </summary>
internal class BezugSucheWartungsvertragV2 : BezugSucheServiceBase<WartungVertraege>
{
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    protected override Bezugsart[] LookupType { get; } = { Bezugsart.Wartungsvertrag };

    /// <summary>
    /// The main process is the contract's installation, taken from its number and type. The first
    /// main reference is the contract number, and Hauptadresse2 starts as the contract's differing
    /// billing address.
    /// </summary>
    public BezugSucheWartungsvertragV2(
        ILogger<BezugSucheWartungsvertragV2> logger,
        IAlvedorContext context,
        IMapperConfigurationFactory mapperConfigurationFactory)
        : base(logger, context, mapperConfigurationFactory, new ArchivBezugEntityMapping<WartungVertraege>
        {
            HauptVorgangArt = _ => Hauptbezugsart.Wartungsanlagen,
            HauptVorgangNummer = w => w.AnlagenNummer,
            HVorgangsArtWartung = w => w.Anlagenart,
            HauptBezug1Art = _ => Bezugsart.Wartungsvertrag,
            HauptBezug1Nummer = w => w.VertragsNr,
            Hauptadresse2 = w => w.AbweichendeRechnungsAdresse
        })
    {
        // Kept so PatchZusatzInfos can build its projection configuration.
        _mapperConfigurationFactory = mapperConfigurationFactory;
    }

    /// <summary>
    /// Selects the contract whose VertragsNr equals the reference string exactly.
    /// </summary>
    protected override IQueryable<WartungVertraege> BaueAbfrageAsync(IQueryable<WartungVertraege> query, string bezug)
        => query.Where(w => w.VertragsNr == bezug);

    protected override async Task PatchZusatzInfos(Bezugsart bezugsart, string bezug, DtoArchivBezug archivBezug)
    {
        Logger.LogTrace("{Method} ({bezugsart}, {bezug}, {@archivBezug})", nameof(PatchZusatzInfos), bezugsart, bezug, archivBezug);

        // The configuration carries only the address short-code mapping used by the projections
        // below.
        var mapperConfiguration = _mapperConfigurationFactory.Create(cfg => cfg.MapAnlagenAdresskuerzel());
        var anlagenNr = archivBezug.HauptVorgangNummer;
        // The installation type picks the table. Example: for Gruppenanlage, WartungGruppenanlagen
        // is searched by the installation number. Any other type yields null.
        var adressen = archivBezug.HVorgangsArtWartung switch
        {
            Anlagenart.Rahmenanlage => await Context.WartungRahmenanlagen.Where(a => a.AnlagenNr == anlagenNr).ProjectTo<DtoAnlagenAdresskuerzel>(mapperConfiguration).FirstOrDefaultAsync(),
            Anlagenart.Gruppenanlage => await Context.WartungGruppenanlagen.Where(a => a.AnlagenNr == anlagenNr).ProjectTo<DtoAnlagenAdresskuerzel>(mapperConfiguration).FirstOrDefaultAsync(),
            Anlagenart.Wartungsanlage => await Context.WartungAnlagen.Where(a => a.AnlagenNr == anlagenNr).ProjectTo<DtoAnlagenAdresskuerzel>(mapperConfiguration).FirstOrDefaultAsync(),
            _ => null
        };
        // When no installation is found, all address fields stay as the base mapping set them.
        // Otherwise Hauptadresse1 takes the installation address, then falls back to the owner's
        // address, then to empty.
        if (adressen is null)
        {
            return;
        }

        // Ohne abweichende Rechnungsadresse im Vertrag gilt die der Anlage.
        archivBezug.Hauptadresse1 = adressen.AdresseAnlageKuerzel ?? adressen.AdresseEigentuemerKuerzel ?? string.Empty;
        if (string.IsNullOrEmpty(archivBezug.Hauptadresse2))
        {
            archivBezug.Hauptadresse2 = adressen.AdresseRechnungKuerzel ?? string.Empty;
        }
        // The caretaker address of the installation always overwrites Hauptadresse3.
        archivBezug.Hauptadresse3 = adressen.AdresseHausverwalterKuerzel ?? string.Empty;
        // Replaces any earlier WeitereBezuege with exactly three address references for tenant,
        // lessee and janitor. An entry whose short code is missing still appears, with an empty
        // number.
        archivBezug.WeitereBezuege = new[]
        {
            new DtoArchivBezugWeitere { Bemerkung = TextMieterAdresse, BezugArt = Bezugsart.Adresse, BezugNummer = adressen.AdresseMieterKuerzel ?? string.Empty },
            new DtoArchivBezugWeitere { Bemerkung = TextPaechterAdresse, BezugArt = Bezugsart.Adresse, BezugNummer = adressen.AdressePaechterKuerzel ?? string.Empty },
            new DtoArchivBezugWeitere { Bemerkung = TextHausmeisterAdresse, BezugArt = Bezugsart.Adresse, BezugNummer = adressen.AdresseHausmeisterKuerzel ?? string.Empty }
        };
    }
}
