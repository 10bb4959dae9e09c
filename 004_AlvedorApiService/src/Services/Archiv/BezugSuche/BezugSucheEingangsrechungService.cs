/*
 * Resolves incoming invoice references by matching invoices exactly on ErNummer. The mapping
 * handed to the base class labels each invoice as Eingangsrechnung, with ErNummer as the reference
 * number and AdrNrGes as its only address. The main process fields keep the mapping's defaults:
 * LeerOderSonstiges and an empty number.
 */
using System.Linq.Expressions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

internal class BezugSucheEingangsrechungService : BezugSucheServiceBase<RebEinRechnung>
{
    protected override Bezugsart[] LookupType { get; } = [Bezugsart.Eingangsrechnung];

    public BezugSucheEingangsrechungService(ILogger<BezugSucheEingangsrechungService> logger, IAlvedorContext context, IMapperConfigurationFactory mapperConfigurationFactory)
        : base(logger, context, mapperConfigurationFactory, new ArchivBezugEntityMapping<RebEinRechnung>()
        {
            HauptBezug1Art = _ => Bezugsart.Eingangsrechnung,
            HauptBezug1Nummer = e => e.ErNummer,
            Hauptadresse1 = e => e.AdrNrGes
        })
    {
    }

    protected override IQueryable<RebEinRechnung> BaueAbfrageAsync(IQueryable<RebEinRechnung> query, string bezug)
    {
        return query
            .Where(e => e.ErNummer == bezug);
    }
}
