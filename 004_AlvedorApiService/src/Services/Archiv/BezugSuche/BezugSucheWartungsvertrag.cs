/*
 * Turns a maintenance-contract number into archive reference DTOs by filling the hooks of
 * BezugSucheServiceBase for WartVertraege entities. The constructor passes a field mapping that
 * places the linked facility and contract numbers and three facility addresses into the main
 * slots. BaueAbfrageAsync narrows the incoming query to the requested contract number.
 * CreateZusaetzlichesMapping then extends the AutoMapper expression with three further address
 * references taken from the same facility.
 */
using System.Linq;
using AutoMapper;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Archiv;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

internal class BezugSucheWartungsvertrag : BezugSucheServiceBase<WartVertraege>
{
    /// <summary>
    /// Only the maintenance-contract reference kind is listed here, so this class answers to that
    /// kind alone.
    /// </summary>
    protected override Bezugsart[] LookupType { get; } = new[] { Bezugsart.Wartungsvertrag };

    /// <summary>
    /// The main process number comes from the contract's facility number, not its own number. For
    /// example, contract W-100 on facility A-7 yields HauptVorgangNummer A-7 and HauptBezug1Nummer
    /// W-100. All three main addresses are read through the WartAnlage navigation (facility,
    /// billing and property-manager addresses), so the mapping depends on that related entity.
    /// </summary>
    public BezugSucheWartungsvertrag(ILogger<BezugSucheWartungsvertrag> logger, IAlvedorContext context, IMapperConfigurationFactory mapperConfigurationFactory) : base(logger, context, mapperConfigurationFactory, new ArchivBezugEntityMapping<WartVertraege>
                                                                                                                                                                      {
                                                                                                                                                                          HauptVorgangArt = _ => Hauptbezugsart.Wartung,
                                                                                                                                                                          HauptVorgangNummer = w => w.AnlagenNr,
                                                                                                                                                                          HauptBezug1Art = _ => Bezugsart.Wartungsvertrag,
                                                                                                                                                                          HauptBezug1Nummer = w => w.Nummer,
                                                                                                                                                                          Hauptadresse1 = w => w.WartAnlage.AnlagenAdr,
                                                                                                                                                                          Hauptadresse2 = w => w.WartAnlage.RechnungsAdr,
                                                                                                                                                                          Hauptadresse3 = w => w.WartAnlage.HausverwalterAdr
                                                                                                                                                                      })
    { }

    /// <summary>
    /// Builds a deferred filter and runs nothing itself. The match is exact string equality with no
    /// trimming, so an empty bezug matches only contracts whose Nummer is also empty.
    /// </summary>
    protected override IQueryable<WartVertraege> BaueAbfrageAsync(IQueryable<WartVertraege> query, string bezug)
    {
        return query.Where(w => w.Nummer == bezug);
    }

    protected override void CreateZusaetzlichesMapping(IMappingExpression<WartVertraege, DtoArchivBezug> mappingExpression, string bezug)
    {
        // The trace entry records the inputs before the mapping expression is extended.
        Logger.LogTrace("{Method} ({mappingExpression}, {bezug})", nameof(CreateZusaetzlichesMapping), mappingExpression, bezug);

        // WeitereBezuege always gets exactly three entries, in the fixed order tenant,
        // leaseholder, caretaker, each typed as an address reference. No entry is left out when
        // its address field is empty, so consumers see three items even when the facility has
        // fewer addresses. Like the main addresses, these values are read through WartAnlage.
        mappingExpression.ForMember(d => d.WeitereBezuege, opt => opt.MapFrom(b => new[]
                                                                                   {
                                                                                       new DtoArchivBezugWeitere
                                                                                       {
                                                                                           // The Bemerkung texts are fixed display labels
                                                                                           // stored with each extra reference and are the only
                                                                                           // thing that tells the three address entries apart.
                                                                                           Bemerkung = "Mieter-Adresse",
                                                                                           BezugArt = Bezugsart.Adresse,
                                                                                           BezugNummer = b.WartAnlage.MieterAdr
                                                                                       },
                                                                                       new DtoArchivBezugWeitere
                                                                                       {
                                                                                           Bemerkung = "Pächter-Adresse",
                                                                                           BezugArt = Bezugsart.Adresse,
                                                                                           BezugNummer = b.WartAnlage.PaechterAdr
                                                                                       },
                                                                                       new DtoArchivBezugWeitere
                                                                                       {
                                                                                           Bemerkung = "Hausmeister-Adresse",
                                                                                           BezugArt = Bezugsart.Adresse,
                                                                                           BezugNummer = b.WartAnlage.HausmeisterAdr
                                                                                       }
                                                                                   }));
    }
}
