/*
 * Builds archive reference data for a maintenance order read from WartAuftraege. The constructor
 * hands the base an entity mapping that makes the order's plant the main process, the order number
 * the first main reference, and the plant's AnlagenAdr, RechnungsAdr and HausverwalterAdr the
 * three main addresses. BaueAbfrageAsync narrows the query to the requested order number, and
 * CreateZusaetzlichesMapping extends the DTO mapping with three further address references taken
 * from the plant.
 */
using AutoMapper;

using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Archiv;

using Microsoft.Extensions.Logging;

using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values.Archiv;


namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

internal class BezugSucheWartungsauftrag : BezugSucheServiceBase<WartAuftraege>
{
    /// <summary>
    /// Only WartungsAuftrag references are declared as handled by this search.
    /// </summary>
    protected override Bezugsart[] LookupType { get; } = { Bezugsart.WartungsAuftrag };

    public BezugSucheWartungsauftrag(
        ILogger<BezugSucheWartungsauftrag> logger,
        IAlvedorContext context,
        IMapperConfigurationFactory mapperConfigurationFactory)
        : base(logger, context, mapperConfigurationFactory, new ArchivBezugEntityMapping<WartAuftraege>
        {
            HauptVorgangArt = _ => Hauptbezugsart.Anlage,
            HauptVorgangNummer = w => w.AnlagenNr,
            HauptBezug1Art = _ => Bezugsart.WartungsAuftrag,
            HauptBezug1Nummer = w => w.AuftragsNr,
            Hauptadresse1 = w => w.Anlage.AnlagenAdr,
            Hauptadresse2 = w => w.Anlage.RechnungsAdr,
            Hauptadresse3 = w => w.Anlage.HausverwalterAdr,
        })
    {
    }

    /// <summary>
    /// Despite the name, nothing runs here; it only composes a filter onto the query, e.g. bezug
    /// "W-100" keeps just the rows whose AuftragsNr is "W-100".
    /// </summary>
    protected override IQueryable<WartAuftraege> BaueAbfrageAsync(IQueryable<WartAuftraege> query, string bezug)
        => query.Where(w => w.AuftragsNr == bezug);


    /// <summary>
    /// The MapFrom expression always yields three entries, for the plant's MieterAdr, PaechterAdr
    /// and HausmeisterAdr, even when one of those numbers is unset.
    /// </summary>
    protected override void CreateZusaetzlichesMapping(IMappingExpression<WartAuftraege, DtoArchivBezug> mappingExpression, string bezug)
    {
        Logger.LogTrace("{Method} ({mappingExpression}, {bezug})", nameof(CreateZusaetzlichesMapping), mappingExpression, bezug);
        mappingExpression.ForMember(
            d => d.WeitereBezuege,
            b => b.MapFrom(w => new[]
            {
                new DtoArchivBezugWeitere
                {
                    Bemerkung = "Mieter-Adresse",
                    BezugArt = Bezugsart.Adresse,
                    BezugNummer = w.Anlage.MieterAdr,
                },
                new DtoArchivBezugWeitere
                {
                    Bemerkung = "Pächter-Adresse",
                    BezugArt = Bezugsart.Adresse,
                    BezugNummer = w.Anlage.PaechterAdr,
                },
                new DtoArchivBezugWeitere
                {
                    Bemerkung = "Hausmeister-Adresse",
                    BezugArt = Bezugsart.Adresse,
                    BezugNummer = w.Anlage.HausmeisterAdr,
                },
            }));
    }
}
