/*
 * Builds archive reference data for a maintenance order held in RegieWartung and found by ProjNr.
 * Besides the plant number and the addresses BauHrAdr, RechAdr and ProjAdr, the entity mapping
 * also carries the plant kind into HVorgangsArtWartung. The further address references are not
 * part of the mapping. Instead, PatchZusatzInfos fills them on the finished DTO by reading
 * HVorgangsArtWartung and HauptVorgangNummer and querying the matching plant table for its address
 * abbreviations.
 */
using System.Threading.Tasks;

using AutoMapper.QueryableExtensions;

using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Regie;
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

internal class BezugSucheWartungsauftragV2 : BezugSucheServiceBase<RegieWartung>
{
    /// <summary>
    /// Kept so PatchZusatzInfos can build its own projection configuration.
    /// </summary>
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    protected override Bezugsart[] LookupType { get; } = { Bezugsart.WartungsAuftrag };

    public BezugSucheWartungsauftragV2(
        ILogger<BezugSucheWartungsauftrag> logger,
        IAlvedorContext context,
        IMapperConfigurationFactory mapperConfigurationFactory)
        : base(logger, context, mapperConfigurationFactory, new ArchivBezugEntityMapping<RegieWartung>
        {
            HauptVorgangArt = _ => Hauptbezugsart.Anlage,
            HauptVorgangNummer = w => w.Anlagennummer,
            HVorgangsArtWartung = w => w.Anlagenart,
            HauptBezug1Art = _ => Bezugsart.WartungsAuftrag,
            HauptBezug1Nummer = w => w.ProjNr,
            Hauptadresse1 = w => w.BauHrAdr,
            Hauptadresse2 = w => w.RechAdr,
            Hauptadresse3 = w => w.ProjAdr,
        })
    {
        _mapperConfigurationFactory = mapperConfigurationFactory;
    }

    protected override IQueryable<RegieWartung> BaueAbfrageAsync(IQueryable<RegieWartung> query, string bezug)
        => query.Where(w => w.ProjNr == bezug);
        
    protected override async Task PatchZusatzInfos(Bezugsart bezugsart, string bezug, DtoArchivBezug archivBezug)
    {
        Logger.LogTrace("{Method} ({bezugsart}, {bezug}, {@archivBezug})", nameof(PatchZusatzInfos), bezugsart, bezug, archivBezug);

        // A fresh configuration holding only the plant address abbreviation map is created on
        // every call.
        var mapperConfiguration = _mapperConfigurationFactory.Create(cfg => WartungExtensions.MapAnlagenAdresskuerzel(cfg));

        // The plant kind picks the table: Gruppenanlage reads WartungGruppenanlagen and
        // Wartungsanlage reads WartungAnlagen, both matched on AnlagenNr against
        // HauptVorgangNummer; any other kind gives null without touching the database.
        var adressen = archivBezug.HVorgangsArtWartung switch
        {
            Anlagenart.Gruppenanlage =>
                await Context.WartungGruppenanlagen
                    .Where(a => a.AnlagenNr == archivBezug.HauptVorgangNummer
                    )
                    .ProjectTo<DtoAnlagenAdresskuerzel>(mapperConfiguration)
                    .FirstOrDefaultAsync(),
            Anlagenart.Wartungsanlage =>
                await Context.WartungAnlagen
                    .Where(a => a.AnlagenNr == archivBezug.HauptVorgangNummer
                    )
                    .ProjectTo<DtoAnlagenAdresskuerzel>(mapperConfiguration)
                    .FirstOrDefaultAsync(),
            _ => null,
        };
        // With no matching plant or an unhandled kind, WeitereBezuege keeps whatever value the DTO
        // already has.
        if (adressen is null)
        {
            return;
        }
        // The array is replaced as a whole; a missing abbreviation becomes an empty string, so all
        // three entries are present whenever a plant was found.
        archivBezug.WeitereBezuege = new[]
        {
            new DtoArchivBezugWeitere
            {
                Bemerkung = TextMieterAdresse,
                BezugArt = Bezugsart.Adresse,
                BezugNummer = adressen.AdresseMieterKuerzel ?? string.Empty,
            },
            new DtoArchivBezugWeitere
            {
                Bemerkung = TextPaechterAdresse,
                BezugArt = Bezugsart.Adresse,
                BezugNummer = adressen.AdressePaechterKuerzel ?? string.Empty,
            },
            new DtoArchivBezugWeitere
            {
                Bemerkung = TextHausmeisterAdresse,
                BezugArt = Bezugsart.Adresse,
                BezugNummer = adressen.AdresseHausmeisterKuerzel ?? string.Empty,
            },
        };
    }
}
