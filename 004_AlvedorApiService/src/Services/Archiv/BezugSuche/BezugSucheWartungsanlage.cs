/*
 * Finds WartAnlagen records by installation number for the archive reference search and defines
 * how a match is mapped onto DtoArchivBezug. The constructor gives the base class a fixed mapping
 * for the main reference kind, the number and three address slots. BaueAbfrageAsync narrows the
 * query to one AnlagenNr, and CreateZusaetzlichesMapping lists the remaining addresses as further
 * references.
 */
using AutoMapper;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Archiv;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

internal class BezugSucheWartungsanlage : BezugSucheServiceBase<WartAnlagen>
{
    /// <summary>
    /// Declares a single Bezugsart, Wartungsanlagen, as this search's lookup type.
    /// </summary>
    protected override Bezugsart[] LookupType { get; } = { Bezugsart.Wartungsanlagen };

    /// <summary>
    /// Every record maps to Hauptbezugsart.Wartungsanlagen whatever its contents, and AnlagenAdr,
    /// RechnungsAdr and HausverwalterAdr fill main address slots 1 to 3 in that order.
    /// </summary>
    public BezugSucheWartungsanlage(
        ILogger<BezugSucheWartungsanlage> logger,
        IAlvedorContext context,
        IMapperConfigurationFactory mapperConfigurationFactory)
        : base(
            logger,
            context,
            mapperConfigurationFactory,
            new ArchivBezugEntityMapping<WartAnlagen>
            {
                HauptVorgangArt = _ => Hauptbezugsart.Wartungsanlagen,
                HauptVorgangNummer = w => w.AnlagenNr,
                Hauptadresse1 = w => w.AnlagenAdr,
                Hauptadresse2 = w => w.RechnungsAdr,
                Hauptadresse3 = w => w.HausverwalterAdr
            })
    {
    }

    protected override IQueryable<WartAnlagen> BaueAbfrageAsync(IQueryable<WartAnlagen> query, string bezug)
    {
        // Keeps only rows whose AnlagenNr equals bezug exactly, with no trimming or normalising
        // done here.
        return query.Where(w => w.AnlagenNr == bezug);
    }

    protected override void CreateZusaetzlichesMapping(IMappingExpression<WartAnlagen, DtoArchivBezug> mappingExpression, string bezug)
    {
        Logger.LogTrace("{Method} ({mappingExpression}, {bezug})", nameof(CreateZusaetzlichesMapping), mappingExpression, bezug);

        // WeitereBezuege always gets these three Adresse entries in this order, each with a fixed
        // remark, even when MieterAdr, PaechterAdr or HausmeisterAdr holds no value.
        mappingExpression.ForMember(
            d => d.WeitereBezuege,
            opt => opt.MapFrom(
                b => new[]
                {
                    new DtoArchivBezugWeitere
                    {
                        Bemerkung = "Mieter-Adresse",
                        BezugArt = Bezugsart.Adresse,
                        BezugNummer = b.MieterAdr
                    },
                    new DtoArchivBezugWeitere
                    {
                        Bemerkung = "Pächter-Adresse",
                        BezugArt = Bezugsart.Adresse,
                        BezugNummer = b.PaechterAdr
                    },
                    new DtoArchivBezugWeitere
                    {
                        Bemerkung = "Hausmeister-Adresse",
                        BezugArt = Bezugsart.Adresse,
                        BezugNummer = b.HausmeisterAdr
                    }
                }));
    }
}
