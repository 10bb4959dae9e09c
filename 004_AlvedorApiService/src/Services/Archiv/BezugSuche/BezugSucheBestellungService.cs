/*
 * Resolves order references by matching on BestellNr. The mapping handed to the base class takes
 * the process number VorgangsNr and the first reference number from the order, and BestellAdr,
 * KomAdr and LieferAdr as its three addresses.
 */
using System.Linq.Expressions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

internal class BezugSucheBestellungService : BezugSucheServiceBase<Bestellung>
{
    protected override Bezugsart[] LookupType { get; } = [Bezugsart.Bestellung];


    /// <summary>
    /// BestellArt selects the main process type: Projekt gives Projekt, Wartungsanlage gives
    /// Wartung, Wartungsauftrag gives Wartungsauftrag and Regie gives Regie. Any other order type
    /// gives LeerOderSonstiges.
    /// </summary>
    public BezugSucheBestellungService(ILogger<BezugSucheBestellungService> logger, IAlvedorContext context, IMapperConfigurationFactory mapperConfigurationFactory)
        : base(logger, context, mapperConfigurationFactory, new ArchivBezugEntityMapping<Bestellung>()
        {
            HauptVorgangNummer = b => b.VorgangsNr,
            HauptVorgangArt = b => b.BestellArt == Model.Values.Bestelldaten.BestellArt.Projekt
                ? Hauptbezugsart.Projekt
                : b.BestellArt == Model.Values.Bestelldaten.BestellArt.Wartungsanlage
                    ? Hauptbezugsart.Wartung
                    : b.BestellArt == Model.Values.Bestelldaten.BestellArt.Wartungsauftrag
                        ? Hauptbezugsart.Wartungsauftrag
                        : b.BestellArt == Model.Values.Bestelldaten.BestellArt.Regie ? Hauptbezugsart.Regie : Hauptbezugsart.LeerOderSonstiges,
            HauptBezug1Art = _ => Bezugsart.Bestellung,
            HauptBezug1Nummer = b => b.BestellNr,
            Hauptadresse1 = b => b.BestellAdr,
            Hauptadresse2 = b => b.KomAdr,
            Hauptadresse3 = b => b.LieferAdr
        })
    {
    }

    protected override IQueryable<Bestellung> BaueAbfrageAsync(IQueryable<Bestellung> query, string bezug)
    {
        // The comparison is exact, so every order carrying this BestellNr passes the filter.
        return query
            .Where(g => g.BestellNr == bezug);
    }
}
