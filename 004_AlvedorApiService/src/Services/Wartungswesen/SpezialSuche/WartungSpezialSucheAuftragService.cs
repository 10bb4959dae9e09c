/*
 * Searches maintenance orders (RegieWartung) for the special search and returns
 * DtoSpezialSucheErgebnisAuftrag results under the Recht.WartungSpezialSucheAuftraege permission.
 * Unlike the installation search, the base class reads the installation kind from each order's
 * Anlagenart and the number from Anlagennummer. This class adds order-specific member mappings, a
 * category name and a term query that first narrows the rows to maintenance orders.
 */
using System.Linq.Expressions;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;
using Alvedor.Api.Service.Enums.Wartungswesen.Spezialsuche;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;

namespace Alvedor.Api.Service.Services.Wartungswesen.SpezialSuche;

internal class WartungSpezialSucheAuftragService(
    ILogger<WartungSpezialSucheAuftragService> logger,
    IAlvedorContext ctx,
    IMapperConfigurationFactory mapperConfigurationFactory,
    IRechtService rechtService)
    : WartungSpezialSucheBase<RegieWartung, DtoSpezialSucheErgebnisAuftrag>(logger, ctx, mapperConfigurationFactory, rechtService, Recht.WartungSpezialSucheAuftraege, x => x.Anlagenart, x => x.Anlagennummer)
{
    protected override LookupType[] LookupTypes { get; } = [LookupType.Auftraege];

    protected override string BaueAlternativerKategorieName(DtoSpezialsuche suche)
    {
        return "Aufträge";
    }

    protected override void CreateZusaetzlichesMapping(IMappingExpression<RegieWartung, DtoSpezialSucheErgebnisAuftrag> mappingExpression)
    {
        // Extends the mapping passed in: result fields whose names differ from the entity are
        // taken from ProjNr, CreateDate, ProjBezeichnung, AuftragStatus and ExterneAuftragsnr, and
        // Kategorie is flattened from the related category's KategorieBez.
        mappingExpression.ForMember(r => r.Auftragsnummer, opt => opt
            .MapFrom(r => r.ProjNr))
            .ForMember(r => r.AnlageDatum, opt => opt
                .MapFrom(r => r.CreateDate))
            .ForMember(r => r.Betreff, opt => opt
                .MapFrom(r => r.ProjBezeichnung))
            .ForMember(r => r.Kategorie, opt => opt
                .MapFrom(r => r.Kategorie.KategorieBez))
            .ForMember(r => r.Status, opt => opt
                .MapFrom(r => r.AuftragStatus))
            .ForMember(r => r.ExterneAuftragsnummer, opt => opt
                .MapFrom(r => r.ExterneAuftragsnr));
    }

    protected override IQueryable<RegieWartung> BaueAbfrageAsync(IQueryable<RegieWartung> query, DtoSpezialsuche suche)
    {
        // Keeps only rows flagged as maintenance and drops the SchKlein origin before any term is
        // applied, so this restriction holds even when there are no search terms.
        query = query.Where(w => w.Wartung == true && w.Herkunft != Herkunft.SchKlein);
        // Uses the same scheme as the installation search, with terms combined by AND and prefix
        // matches over six columns combined by OR.
        return suche.Begriffe.Aggregate(query,
            (current, term) =>
                current.Where(r => r.Anlagennummer.StartsWith(term)
                                   || r.ProjNr.StartsWith(term)
                                   || ("" + r.CreateDate).StartsWith(term)
                                   || r.ProjBezeichnung.StartsWith(term)
                                   || r.ExterneAuftragsnr.StartsWith(term)
                                   || r.Kategorie.KategorieBez.StartsWith(term)));
    }
}
