/*
 * Loads maintenance contracts and their print data from the EF context, projecting entities to
 * DTOs through AutoMapper configurations built fresh on each call. LoadVertragByAuftragNrAsync
 * awaits the read-permission check, then returns the first contract with the given order number or
 * throws. LoadVertragDruckInfosAsync filters contracts by installation type and the print
 * parameters, projecting them with a mapper that also receives the licensed customer's city.
 * PatchGeraeteAsync and PatchAdressenAsync change a list of such print infos in place, adding
 * printable devices and full address records. The address patch gathers the short codes, loads all
 * matching addresses in one query, and then assigns them.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen.VertragDruck;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Service.Dto.Adressen;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Wartungswesen;

internal partial class WartungVertragService : IWartungVertragService
{
    public async Task<DtoVertrag> LoadVertragByAuftragNrAsync(string auftragNr)
    {
        _logger.LogTrace("{Method} ({auftragNr})", nameof(LoadVertragByAuftragNrAsync), auftragNr);
        // Awaited before the mapper and query are built, so the lookup only starts once this check
        // has finished.
        await _rechtService.EnsureZugriffAsync(Recht.Vertr_Menue_Vertrag, RechtLevel.Lesen);

        IConfigurationProvider mapperConfiguration = _mapperConfigurationFactory.Create(k =>
            k.MapWartungVertraege());
        DtoVertrag vertragExport = await _ctx.WartungVertraege
            .Where(w => w.Auftragsnummer == auftragNr)
            .ProjectTo<DtoVertrag>(mapperConfiguration)
            .FirstOrDefaultAsync();

        // A missing contract never reaches the caller as null; it becomes an AlvedorDataException
        // that names the order number.
        return vertragExport ?? throw new AlvedorDataException($"Es wurde kein Wartungsvertrag zu Auftrag \"{auftragNr}\" gefunden.");
    }

    private async Task PatchGeraeteAsync(IList<DtoVertragDruckInfo> alleInfos)
    {
        _logger.LogTrace("{Method} ({alleInfos})", nameof(PatchGeraeteAsync), alleInfos);

        IConfigurationProvider mapperConfiguration = _mapperConfigurationFactory.Create(k => k.MapWartungGeraete());

        // Only infos of type Anlage take devices, and their numbers form the filter list for the
        // query below.
        var anlagenNummern = alleInfos.Where(i => i.Art == Anlagenart.Anlage).Select(i => i.AnlageNummer).ToList();
        // Only devices flagged Drucken are loaded, and they are sorted by GeraeteId, so each
        // info's Geraete list grows in ascending id order.
        foreach (DtoGeraet geraet in await _ctx.WartungGeraete
                     .Where(a => a.Drucken)
                     .Where(a => anlagenNummern.Contains(a.Ebene.AnlagenNummer))
                     .ProjectTo<DtoGeraet>(mapperConfiguration)
                     .OrderBy(g => g.GeraeteId)
                     .ToListAsync())
        {
            // If several Anlage infos share one number, First sends every matching device to the
            // earliest of them only.
            alleInfos
                .First(l => l.AnlageNummer == geraet.AnlagenNummer && l.Art == Anlagenart.Anlage)
                .Geraete.Add(geraet);
        }
    }

    private async Task PatchAdressenAsync(IList<DtoVertragDruckInfo> alleInfos)
    {
        _logger.LogTrace("{Method} ({alleInfos})", nameof(PatchAdressenAsync), alleInfos.Select(v => v.VertragId));

        // The list may hold the same code more than once, for example when one address is both
        // recipient and billing address. The query treats such repeats as one value.
        IEnumerable<string> zuLadendeAdresskuerzel = GetAngesprocheneAdresskuerzel(alleInfos);
        List<DtoAdresseKomplett> geladeneAdressen = await LoadAngesprocheneAdressenAsync(zuLadendeAdresskuerzel);
        PatchAdressen(alleInfos, geladeneAdressen);
    }

    private static IEnumerable<string> GetAngesprocheneAdresskuerzel(IEnumerable<DtoVertragDruckInfo> alleInfos)
    {
        var adresskuerzel = new List<string>();
        foreach (DtoVertragDruckInfo druckInfo in alleInfos)
        {
            AddAdresskuerzelIfNeeded(druckInfo.AdresseAnlageKuerzel);
            AddAdresskuerzelIfNeeded(druckInfo.AdresseEmpfaengerKuerzel);
            AddAdresskuerzelIfNeeded(druckInfo.AdressePaechterKuerzel);
            AddAdresskuerzelIfNeeded(druckInfo.AdresseRechnungKuerzel);
        }
        return adresskuerzel;
        
        void AddAdresskuerzelIfNeeded(string? k)
        {
            // Null and empty codes are skipped, so those address roles are neither loaded nor
            // assigned.
            if(!string.IsNullOrEmpty(k)) adresskuerzel.Add(k);
        }
    }

    private async Task<List<DtoAdresseKomplett>> LoadAngesprocheneAdressenAsync(IEnumerable<string> adresskuerzel)
    {
        IConfigurationProvider mapperConfiguration = _mapperConfigurationFactory.Create(k =>
            k.MapAdresseKomplett());
        var selectedAdressen = await _ctx.AdrAdressen
            .Where(a => adresskuerzel.Contains(a.AdrNrGes))
            .ProjectTo<DtoAdresseKomplett>(mapperConfiguration)
            .ToListAsync();

        return selectedAdressen;
    }

    private static void PatchAdressen(IList<DtoVertragDruckInfo> alleInfos, List<DtoAdresseKomplett> adressen)
    {
        foreach (DtoVertragDruckInfo druckInfo in alleInfos)
        {
            if (!string.IsNullOrEmpty(druckInfo.AdresseEmpfaengerKuerzel))
            {
                // First throws if a code has no loaded address, so a code with no matching record
                // in AdrAdressen makes the whole patch fail. Roles with an empty code keep their
                // existing value.
                druckInfo.AdresseEmpfaenger = adressen.First(a => a.AdrNrGes == druckInfo.AdresseEmpfaengerKuerzel);
            }
            if (!string.IsNullOrEmpty(druckInfo.AdresseAnlageKuerzel))
            {
                druckInfo.AdresseAnlage = adressen.First(a => a.AdrNrGes == druckInfo.AdresseAnlageKuerzel);
            }
            if (!string.IsNullOrEmpty(druckInfo.AdressePaechterKuerzel))
            {
                druckInfo.AdressePaechter = adressen.First(a => a.AdrNrGes == druckInfo.AdressePaechterKuerzel);
            }
            if (!string.IsNullOrEmpty(druckInfo.AdresseRechnungKuerzel))
            {
                druckInfo.AdresseRechnung = adressen.First(a => a.AdrNrGes == druckInfo.AdresseRechnungKuerzel);
            }
        }
    }

    private async Task<IEnumerable<DtoVertragDruckInfo>> LoadVertragDruckInfosAsync(
        Anlagenart anlagenart,
        DtoVertragDruckParams vertragDruckParams)
    {
        _logger.LogTrace("{Method} ({anlagenart}, {vertragDruckParam})", 
            nameof(LoadVertragDruckInfosAsync), anlagenart, vertragDruckParams);
        // The city comes from the license's customer data and goes into the projection through
        // CreateMapper together with the recipient-address parameter.
        string stadt = (await _licenseConnector.GetLicenseAsync()).Customer.City;

        // The contract number, multi-selection and next-increase filters are chained onto the
        // Anlagenart condition, so the query only returns contracts that pass every filter.
        List<DtoVertragDruckInfo> alleInfos = await _ctx.WartungVertraege
            .Where(v => v.Anlagenart == anlagenart)
            .FilterVertragNr(vertragDruckParams)
            .FilterVertragMehrereSelekt(vertragDruckParams)
            .FilterVertragMehrereNaechsteErhoehung(vertragDruckParams)
            .ProjectTo<DtoVertragDruckInfo>(CreateMapper(anlagenart, stadt, vertragDruckParams.AdresseEmpfaenger))
            .ToListAsync();

        return alleInfos;
    }
}
