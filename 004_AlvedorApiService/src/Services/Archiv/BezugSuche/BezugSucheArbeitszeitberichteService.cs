/*
 * Resolves work time report references by matching on BelegNr. PatchZusatzInfos tries to replace
 * the main process number with a maintenance number. It first reads the project number of a report
 * booked as a maintenance order, then has the maintenance reference service translate that number.
 * If either step yields null or empty, the DTO keeps its current main process number.
 */
using System.Linq.Expressions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Services.Archiv.BezugSuche.Contracts;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

internal class BezugSucheArbeitszeitberichteService(ILogger<BezugSucheArbeitszeitberichteService> logger,
        IAlvedorContext context,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IBezugSucheWartungService bezugSucheWartungService)
    : BezugSucheServiceBase<Arbeitszeit>(logger, context, mapperConfigurationFactory,
        new ArchivBezugEntityMapping<Arbeitszeit> { HauptBezug1Art = _ => Bezugsart.Arbeitszeitberichte, HauptBezug1Nummer = a => a.BelegNr })
{
    private readonly IBezugSucheWartungService _bezugSucheWartungService = bezugSucheWartungService;

    protected override Bezugsart[] LookupType { get; } = [Bezugsart.Arbeitszeitberichte];
    
    
    protected override IQueryable<Arbeitszeit> BaueAbfrageAsync(IQueryable<Arbeitszeit> query, string bezug)
    {
        return query
            .Where(a => a.BelegNr == bezug);
    }

    protected override async Task PatchZusatzInfos(Bezugsart bezugsart, string bezug, DtoArchivBezug archivBezug)
    {
        Logger.LogTrace("{Method} ({bezugsart}, {bezug}, {@archivBezug})", nameof(PatchZusatzInfos), bezugsart, bezug, archivBezug);

        // The filter is built from the number already in HauptBezug1Nummer, not from the bezug
        // argument. AsExpandable lets LinqKit expand the expressions. When several rows share the
        // BelegNr, only the first matching ProjektNr is used.
        var projektNr = await BaueAbfrageAsync(Context.Arbeitszeit.AsExpandable(), archivBezug.HauptBezug1Nummer)
            .Where(a => a.VorgangsArt == Model.Values.ArbeitszeitVorgangsart.Wartungsauftrag)
            .Select(a => a.ProjektNr)
            .FirstOrDefaultAsync();

        if (string.IsNullOrEmpty(projektNr))
        {
            return;
        }

        var wartung = await _bezugSucheWartungService.GetWartungAnlagenNummerAsync(projektNr);

        if (string.IsNullOrEmpty(wartung))
        {
            return;
        }

        archivBezug.HauptVorgangNummer = wartung;
    }
}
