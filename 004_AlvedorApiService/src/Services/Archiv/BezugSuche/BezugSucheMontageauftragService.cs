/*
 * Finds assembly orders (MontJourn) by their order number and maps each one to an archive
 * reference. The main process type and number depend on the journal's process kind: planned and
 * order processes use VorgangsNr, and maintenance installation processes use WAnlagenNr. For
 * maintenance installations, the process number also appears as a second main reference of kind
 * Wartungsauftrag. The assembly order number itself is always the first main reference.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Microsoft.Extensions.Logging;
using Montagevorgangsart = Alvedor.Api.Model.Values.Montageauftrag.Vorgangsart;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

internal class BezugSucheMontageauftragService(ILogger<BezugSucheMontageauftragService> logger, IAlvedorContext context, IMapperConfigurationFactory mapperConfigurationFactory) : BezugSucheServiceBase<MontJourn>(logger,
    context, mapperConfigurationFactory, new ArchivBezugEntityMapping<MontJourn>
    {
        HauptVorgangArt =
            m =>
                m.Vorgangsart == Montagevorgangsart.GToP
                    ? Hauptbezugsart.Geplant
                    : m.Vorgangsart == Montagevorgangsart.Auftrag
                        ? Hauptbezugsart.Auftrag
                        : m.Vorgangsart == Montagevorgangsart.WartungswesenAnlage
                            ? Hauptbezugsart.BetreuteAnlage
                            : Hauptbezugsart.Ohne,
        HauptVorgangNummer =
            m =>
                m.Vorgangsart == Montagevorgangsart.GToP || m.Vorgangsart == Montagevorgangsart.Auftrag
                    ? m.VorgangsNr
                    : m.Vorgangsart == Montagevorgangsart.WartungswesenAnlage
                        ? m.WAnlagenNr
                        : string.Empty,
        HauptBezug1Art = _ => Bezugsart.Montageauftrag,
        HauptBezug1Nummer = m => m.Montageauftragsnummer,
        HauptBezug2Art = m => m.Vorgangsart == Montagevorgangsart.WartungswesenAnlage ? Bezugsart.Wartungsauftrag : Bezugsart.Undefiniert,
        HauptBezug2Nummer = m => m.Vorgangsart == Montagevorgangsart.WartungswesenAnlage ? m.VorgangsNr : string.Empty,
        Hauptadresse1 = m => m.AdrNrGes
    })
{
    protected override Bezugsart[] LookupType { get; } = [Bezugsart.Montageauftrag];

    protected override IQueryable<MontJourn> BaueAbfrageAsync(IQueryable<MontJourn> query, string bezug)
    {
        return query.Where(m => m.Montageauftragsnummer == bezug);
    }
}
