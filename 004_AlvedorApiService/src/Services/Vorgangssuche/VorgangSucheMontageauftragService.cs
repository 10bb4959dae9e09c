/*
 * Searches the assembly-order journal (MontJourn) for the shared search base class. The
 * constructor gives the base the Montageauftragsjournal_Aufruf permission, selectors reading
 * Montageauftragsnummer, Betreff and Montageauftragsnummer, and a lookup-type function that
 * ignores its input and returns Montageauftrag. The overrides add the extra DTO mapping, build the
 * term and status filter, and set the sort key.
 */
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using AutoMapper;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using System.Linq;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

internal class VorgangSucheMontageauftragService(ILogger<VorgangSucheMontageauftragService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IRechtService rechtService) : VorgangSucheBase<MontJourn, DtoVorgangSucheErgebnisMontageauftrag, string>(logger, ctx, mapperConfigurationFactory, rechtService, Alvedor.Api.Shared.Dto.Recht.Recht.Montageauftragsjournal_Aufruf, m => m.Montageauftragsnummer, m => m.Betreff, m => m.Montageauftragsnummer, _ => LookupType.Montageauftrag)
{
    protected override LookupType[] LookupTypes => [LookupType.Montageauftrag];

    /// <summary>
    /// A new empty dictionary is returned on each access, so this search offers no named filter
    /// types.
    /// </summary>
    protected override Dictionary<string, Expression<Func<MontJourn, string, bool>>> FilterTypes => new();

    protected override void CreateZusaetzlichesMapping(IMappingExpression<MontJourn, DtoVorgangSucheErgebnisMontageauftrag> mappingExpression, Bezugsziel bezugsziel,
        LookupType lookupType)
    {
        // Both address fields receive the address number strings, not address objects, and
        // ZuVorgang takes the linked process number.
        mappingExpression.ForMember(dto => dto.Rechnungsadresse, opt => opt.MapFrom(entity => entity.RechAdrNrGes))
            .ForMember(dto => dto.Lieferadresse, opt => opt.MapFrom(entity => entity.AdrNrGes))
            .ForMember(d => d.ZuVorgang, opt => opt.MapFrom(e => e.VorgangsNr));

        // Bezugsnummer and Bezugsart are mapped here only when the target is Archiv; for other
        // targets this mapping leaves them unset.
        if (bezugsziel == Bezugsziel.Archiv)
            mappingExpression
                .ForMember(dto => dto.Bezugsnummer, opt => opt.MapFrom(entity => entity.Montageauftragsnummer))
                .ForMember(dto => dto.Bezugsart, opt => opt.MapFrom(entity => Bezugsart.Montageauftrag));
    }

    protected override Task<IQueryable<MontJourn>> BaueAbfrageAsync(IQueryable<MontJourn> query, DtoVorgangSucheBase suche)
    {
        // Each term adds its own Where, so terms combine with AND while the fields combine with
        // OR. For example, with terms "Pumpe" and "Nord", a record must contain "Pumpe" in some
        // field and "Nord" in some field. If Begriffe is empty, the query is unchanged.
        query = suche.Begriffe.Aggregate(query, (current, term) =>
            current.Where(p => p.Montageauftragsnummer.Contains(term)
                               || p.Betreff.Contains(term)
                               || p.Bemerkung.Contains(term)
                               || p.WAnlagenNr.Contains(term)
                               || p.AuftrAusgefArb.Contains(term)
                               || p.AuftrGeber.Contains(term)
                               || p.RegiezuProjekt.Contains(term)
                               || p.Abteilung.Bezeichnung.Contains(term)
                               || p.Qualifikation.Contains(term)
                               || p.Adresse.AdrNrGes.Contains(term)
                               || p.Adresse.Name.Contains(term)
                               || p.Adresse.Strasse.Contains(term)
                               || p.Adresse.Zusatz.Contains(term)
                               || p.RechnungsAdresse.AdrNrGes.Contains(term)
                               || p.RechnungsAdresse.Name.Contains(term)
                               || p.RechnungsAdresse.Strasse.Contains(term)
                               || p.RechnungsAdresse.Zusatz.Contains(term)
                               || p.ExtAuftragsNummer.Contains(term)
                               || p.AuftrGeber.Contains(term)
                               || p.Kategorie.KategorieBez.Contains(term)
                               || p.VorgangsNr.Contains(term)
            ));

        // This relies on the Status enum order: Aktive keeps records whose status is at or before
        // Vorbereitungsabgeschlossen.
        if (suche.SucheType == SucheType.Aktive)
            query = query.Where(p => p.Status <= Status.Vorbereitungsabgeschlossen);
        // No awaiting is needed, so the composed query is returned as an already completed task.
        return Task.FromResult(query);
    }

    /// <summary>
    /// The order number is a string, so results are ordered as strings, not as numbers.
    /// </summary>
    protected override Expression<Func<MontJourn, string>> SortKriterium => m => m.Montageauftragsnummer;
}
