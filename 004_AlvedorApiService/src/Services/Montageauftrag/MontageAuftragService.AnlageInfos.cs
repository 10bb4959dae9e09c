/*
 * Copies the data of one maintenance installation into a print-info DTO of an assembly order. The
 * installation is looked up by its number in one of three tables, chosen by the kind recorded on
 * the DTO. Its descriptive fields and twenty user fields are copied across, and fields that only
 * some installation subtypes carry are left null for the others. Finally, up to seven address
 * short codes are resolved in a single call to the address service, and each full address is
 * assigned to its matching DTO property.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Montageauftrag;

internal partial class MontageAuftragService : IMontageAuftragService
{
    /// <summary>
    /// Übernimmt Angaben und Adressen der Wartungsanlage (Einzel-, Gruppen- oder Rahmenanlage) in die Druckinfos.
    /// </summary>
    private async Task SetAnlageInfosAsync(DtoMontageauftragDruckInfos montageauftrag)
    {
        // The log line records both number and kind, because together they decide which table is
        // searched.
        _logger.LogTrace("{Method} ({anlagenNr}, {anlagenart})", nameof(SetAnlageInfosAsync), montageauftrag.WartungsanlagenNr, montageauftrag.Anlagenart);

        var anlagenNr = montageauftrag.WartungsanlagenNr;
        // Group and framework installations have their own tables; every other kind, including an
        // unset default, is looked up in the single-installation table. Whichever row is found is
        // handled through the shared AnlageBase type.
        AnlageBase anlage = montageauftrag.Anlagenart switch
        {
            Anlagenart.Gruppe => await _ctx.WartungGruppenanlagen.FirstOrDefaultAsync(a => a.AnlagenNr == anlagenNr),
            Anlagenart.Rahmen => await _ctx.WartungRahmenanlagen.FirstOrDefaultAsync(a => a.AnlagenNr == anlagenNr),
            _ => await _ctx.WartungAnlagen.FirstOrDefaultAsync(a => a.AnlagenNr == anlagenNr),
        };
        // If no installation matches, the method returns without touching the DTO, so all Anlage
        // and Adresse fields keep whatever values they already had.
        if (anlage == null)
        {
            return;
        }

        // Location and five of the address codes exist only on PhysicalAnlageBase, and fuel type
        // only on WartungAnlage. For other subtypes these casts yield null, so those DTO fields
        // are set to null.
        var physischeAnlage = anlage as PhysicalAnlageBase;
        montageauftrag.AnlageBemerkung = anlage.Bemerkung;
        montageauftrag.AnlageBezeichnung = anlage.Bezeichnung;
        montageauftrag.AnlageSelekt = anlage.Selekt;
        montageauftrag.AnlageAnlagenOrt = physischeAnlage?.AnlagenOrt;
        montageauftrag.AnlageBrennstoffart = (anlage as WartungAnlage)?.Brennstoffart;
        montageauftrag.AnlageBenutzerfeld1 = anlage.Benutzerfeld1;
        montageauftrag.AnlageBenutzerfeld2 = anlage.Benutzerfeld2;
        montageauftrag.AnlageBenutzerfeld3 = anlage.Benutzerfeld3;
        montageauftrag.AnlageBenutzerfeld4 = anlage.Benutzerfeld4;
        montageauftrag.AnlageBenutzerfeld5 = anlage.Benutzerfeld5;
        montageauftrag.AnlageBenutzerfeld6 = anlage.Benutzerfeld6;
        montageauftrag.AnlageBenutzerfeld7 = anlage.Benutzerfeld7;
        montageauftrag.AnlageBenutzerfeld8 = anlage.Benutzerfeld8;
        montageauftrag.AnlageBenutzerfeld9 = anlage.Benutzerfeld9;
        montageauftrag.AnlageBenutzerfeld10 = anlage.Benutzerfeld10;
        montageauftrag.AnlageBenutzerfeld11 = anlage.Benutzerfeld11;
        montageauftrag.AnlageBenutzerfeld12 = anlage.Benutzerfeld12;
        montageauftrag.AnlageBenutzerfeld13 = anlage.Benutzerfeld13;
        montageauftrag.AnlageBenutzerfeld14 = anlage.Benutzerfeld14;
        montageauftrag.AnlageBenutzerfeld15 = anlage.Benutzerfeld15;
        montageauftrag.AnlageBenutzerfeld16 = anlage.Benutzerfeld16;
        montageauftrag.AnlageBenutzerfeld17 = anlage.Benutzerfeld17;
        montageauftrag.AnlageBenutzerfeld18 = anlage.Benutzerfeld18;
        montageauftrag.AnlageBenutzerfeld19 = anlage.Benutzerfeld19;
        montageauftrag.AnlageBenutzerfeld20 = anlage.Benutzerfeld20;

        // Seven codes are collected in a fixed order: installation, owner, caretaker, property
        // manager, tenant, leaseholder and billing.
        var kuerzel = new[]
        {
            physischeAnlage?.AdresseAnlageKuerzel, anlage.AdresseEigentuemerKuerzel, physischeAnlage?.AdresseHausmeisterKuerzel,
            physischeAnlage?.AdresseHausverwalterKuerzel, physischeAnlage?.AdresseMieterKuerzel, physischeAnlage?.AdressePaechterKuerzel,
            anlage.AdresseRechnungKuerzel
        };
        // Null or empty codes are dropped and duplicates are merged, so each address is requested
        // only once. For example, if owner and billing are both "K100", one record is loaded and
        // both fields receive it. ToList materialises the result because it is searched seven
        // times below.
        var adressen = (await _adresseService.LoadAdressenKomplettAsync(kuerzel.Where(k => !string.IsNullOrEmpty(k)).Distinct())).ToList();
        // Takes the first loaded address whose AdrNrGes equals the given code, or null if none
        // matches.
        Dto.Adressen.DtoAdresseKomplett Adresse(string adresskuerzel) => adressen.FirstOrDefault(a => a.AdrNrGes == adresskuerzel);

        montageauftrag.AdresseAnlage = Adresse(physischeAnlage?.AdresseAnlageKuerzel);
        montageauftrag.AdresseEigentuemer = Adresse(anlage.AdresseEigentuemerKuerzel);
        montageauftrag.AdresseHausmeister = Adresse(physischeAnlage?.AdresseHausmeisterKuerzel);
        montageauftrag.AdresseHausverwalter = Adresse(physischeAnlage?.AdresseHausverwalterKuerzel);
        montageauftrag.AdresseMieter = Adresse(physischeAnlage?.AdresseMieterKuerzel);
        montageauftrag.AdressePaechter = Adresse(physischeAnlage?.AdressePaechterKuerzel);
        montageauftrag.AdresseRechnung = Adresse(anlage.AdresseRechnungKuerzel);
    }
}
