/*
 * Finds cash register receipts for archive reference lookup. The reference number is the register
 * number and the receipt number joined by a hyphen, such as "12-345", and the query reads that
 * same format back.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.BarverkaufProtokoll;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

internal class BezugSucheKassenbelegService(ILogger<BezugSucheKassenbelegService> logger, IAlvedorContext context, IMapperConfigurationFactory mapperConfigurationFactory) : BezugSucheServiceBase<KasseLogBeleg>(logger, context, mapperConfigurationFactory,
    new ArchivBezugEntityMapping<KasseLogBeleg> { HauptBezug1Art = _ => Bezugsart.Kassenbeleg, HauptBezug1Nummer = k => k.KassenNr + "-" + k.BelegNr, Hauptadresse1 = k => k.Adresse })
{
    protected override Bezugsart[] LookupType { get; } = [Bezugsart.Kassenbeleg];

    protected override IQueryable<KasseLogBeleg> BaueAbfrageAsync(IQueryable<KasseLogBeleg> query, string bezug)
    {
        // Without a hyphen, only the receipt number is compared, so "345" matches receipt 345 on
        // every register. Concatenating string.Empty compares the numbers as text.
        if (!bezug.Contains("-"))
            return query.Where(k => k.BelegNr + string.Empty == bezug);

        // Only the first two hyphen parts are used: "12-345-9" searches register "12", receipt
        // "345".
        var kassenNr = bezug.Split("-")[0];
        var belegNr = bezug.Split("-")[1];
        return query.Where(k => k.KassenNr + string.Empty == kassenNr && k.BelegNr + string.Empty == belegNr);
    }
}
