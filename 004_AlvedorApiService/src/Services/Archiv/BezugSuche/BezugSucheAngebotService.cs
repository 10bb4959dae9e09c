/*
 * Resolves offer references by matching offers exactly on AngebotsNr. The mapping handed to the
 * base class takes the main process type and number, the first reference and two addresses from
 * the offer. PatchZusatzInfos then adjusts the first reference type to match the requested
 * reference type.
 */
using System.Linq.Expressions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Services.Archiv.BezugSuche.Contracts;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

internal class BezugSucheAngebotService : BezugSucheServiceBase<Angebot>
{
    protected override Bezugsart[] LookupType { get; } = [Bezugsart.VerkaufsangebotWartungAngebot, Bezugsart.SonstigesAngebot];

    /// <summary>
    /// AngArt is compared with Hauptbezugsart by integer value, so an offer maps to Projekt,
    /// WVertraege or Reinigung only where its number equals that member's number, and any other
    /// value gives LeerOderSonstiges. The first reference type is fixed at
    /// VerkaufsangebotWartungAngebot.
    /// </summary>
    public BezugSucheAngebotService(ILogger<BezugSucheAngebotService> logger, IAlvedorContext context, IMapperConfigurationFactory mapperConfigurationFactory)
        : base(logger, context, mapperConfigurationFactory, new ArchivBezugEntityMapping<Angebot>()
            {
                HauptVorgangArt = m => (int)m.AngArt == (int)Hauptbezugsart.Projekt
                    ? Hauptbezugsart.Projekt
                    : (int)m.AngArt == (int)Hauptbezugsart.WVertraege
                        ? Hauptbezugsart.WVertraege
                        : (int)m.AngArt == (int)Hauptbezugsart.Reinigung
                            ? Hauptbezugsart.Reinigung
                            : Hauptbezugsart.LeerOderSonstiges,
                HauptVorgangNummer = m => m.ProjektNr,
                HauptBezug1Art = _ => Bezugsart.VerkaufsangebotWartungAngebot,
                HauptBezug1Nummer = m => m.AngebotsNr,
                Hauptadresse1 = m => m.AngAdresse,
                Hauptadresse2 = m => m.ZusAdr,
            }
        )
    {
    }

    protected override IQueryable<Angebot> BaueAbfrageAsync(IQueryable<Angebot> query, string bezug)
    {
        return query
            .Where(r => r.AngebotsNr == bezug);
    }

    protected override Task PatchZusatzInfos(Bezugsart bezugsart, string bezug, DtoArchivBezug archivBezug)
    {
        Logger.LogTrace("{Method} ({bezugsart}, {bezug}, {@archivBezug})", nameof(PatchZusatzInfos), bezugsart, bezug, archivBezug);

        switch (bezugsart)
        {
            // The mapping already yields this reference type, so the DTO stays unchanged.
            case Bezugsart.VerkaufsangebotWartungAngebot:
                break;
            case Bezugsart.SonstigesAngebot:
                // These offers come from the same table but would otherwise carry the mapping's
                // fixed VerkaufsangebotWartungAngebot, so the type is overwritten.
                archivBezug.HauptBezug1Art = Bezugsart.SonstigesAngebot;
                break;
            default:
                // Any reference type other than the two handled above is reported as a
                // configuration error.
                throw new AlvedorServerConfigurationException($"Bezugsart \"{bezugsart}\" im \"{nameof(BezugSucheAngebotService)}\" nicht definiert.");
        }

        return Task.CompletedTask;
    }
}
