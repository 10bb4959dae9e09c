/*
 * Resolves activity references for the archive: the mapping handed to the base class labels every
 * activity with the reference type Aktivitaet, uses its id as text for the reference number and
 * AdrNrGes as the first address.
 */
using System.Linq.Expressions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

internal class BezugSucheAktivitaetService(ILogger<BezugSucheAktivitaetService> logger, IAlvedorContext context, IMapperConfigurationFactory mapperConfigurationFactory)
    : BezugSucheServiceBase<WflowAktivitaeten>(logger, context, mapperConfigurationFactory,
        new ArchivBezugEntityMapping<WflowAktivitaeten> { HauptBezug1Art = _ => Bezugsart.Aktivitaet, HauptBezug1Nummer = a => a.AktivitaetenId + "", Hauptadresse1 = a => a.AdrNrGes })
{
    protected override Bezugsart[] LookupType { get; } = [Bezugsart.Aktivitaet];

    protected override IQueryable<WflowAktivitaeten> BaueAbfrageAsync(IQueryable<WflowAktivitaeten> query, string bezug)
    {
        // Concatenating an empty string turns the id into text, so the match is exact: id 42
        // matches "42" but not "042".
        return query.Where(a => a.AktivitaetenId + "" == bezug);
    }
}
