/*
 * Builds the mobile fitter's picklists, appointments and time entries, and loads order info, all
 * through the shared database context `_ctx`. `LoadMobileMonteureAsync` keeps active staff who
 * pass either the V1 user check or the V2 license check. `AddTerminAsync` creates an appointment
 * and adds the current user as a participant. `AddZeitmeldungenAsync` runs
 * `ValidateZeitmeldungenAsync` first and saves nothing if any entry fails. Otherwise it inserts
 * the valid entries one by one inside a serializable transaction and reports their new server ids.
 * The two `LoadAuftragInfosOhneEinsaetzeAsync` overloads share one filter and differ only in the
 * projection target and extra mappings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Model.Values.Zeiterfassung;
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MobilerMonteur;

/// <summary>
/// Die Business-Klasse zur Anzeige der Mobiler-Monteur-Emulation
/// </summary>
internal partial class MobilerMonteurService : IMobilerMonteurService
{
    /// <summary>Liste der Monteure mit def. "Mobiler Monteur"-Option, Personalbestand muss aktiv sein</summary>
    /// <param name="aktivesPersonal">Alle "Aktiven Personalbestände"</param>
    private async Task<IEnumerable<IOptionItem<int>>> LoadMobileMonteureAsync(
        List<IOptionItem<int>> aktivesPersonal)
    {
        _logger.LogTrace("{Method} ({aktivesPersonal})", nameof(LoadMobileMonteureAsync), aktivesPersonal);

        var personalIds = aktivesPersonal.Select(o => o.Key);
        // The result is keyed by personnel number with the user abbreviation as value, so the V1
        // check runs on the keys and the V2 license check on the values.
        var personalNummernMitKuerzel = await _personalHelper.GetBenutzerkuerzelAsync(personalIds);
        var alterMobMonteurAnwender = await _personalHelper.AreUsersMobMonteurV1AnwenderAsync(personalNummernMitKuerzel.Keys);
        var neueMobMonteuerAnwender = await _licenseService.AreUsersMobMonteurV2LicensedAsync(personalNummernMitKuerzel.Values);

        // A person is kept if either lookup holds true for them; a missing key counts as false.
        // The sequence is lazy, so the filter and the lookup back into aktivesPersonal run only
        // when the caller enumerates it.
        return personalNummernMitKuerzel
            .Where(monteur => (alterMobMonteurAnwender.ContainsKey(monteur.Key) && alterMobMonteurAnwender[monteur.Key]) ||
                              (neueMobMonteuerAnwender.ContainsKey(monteur.Value) && neueMobMonteuerAnwender[monteur.Value]))
            .Select(anwender => aktivesPersonal.First(item => item.Key == anwender.Key));
    }

    private async Task<int> AddTerminAsync(DtoMobilerMonteurAuftragImport montageauftrag)
    {
        _logger.LogTrace("{Method} ({montageauftrag})", nameof(AddTerminAsync), montageauftrag);

        // -1 signals that no appointment was created, because the import carried no appointment
        // data.
        if (montageauftrag.Termin == null)
            return -1;

        var dtoTermin = new DtoTermin
        {
            TerminVon = montageauftrag.Termin.TerminVon,
            TerminBis = montageauftrag.Termin.TerminBis,
            Vorgangsnr = string.Empty,
            Betreff = montageauftrag.Betreff,
            Adresse = montageauftrag.Adresse,
            TypId = Vorgangsart.Zeiterfassung.ToTypId()
        };
        // The id returned here links the participant record below to the new appointment.
        var terminId = await _terminService.AddTerminMfrConnectAsync(dtoTermin);

        // The current user is always the only participant, added as an employee with the personnel
        // number as a string.
        var teilnehmerVon = new DtoTerminTeilnehmer
        {
            TerminId = terminId,
            PersArt = Persart.Mitarbeiter,
            PersNr = _benutzerContext.Personalnummer.ToString(),
        };
        await _terminService.AddTeilnehmerAsync(teilnehmerVon);

        return terminId;
    }

    /// <inheritdoc />
    public async Task<DtoZeiterfassungResults> AddZeitmeldungenAsync(
        int montageauftragId,
        IList<DtoZeitmeldung> zeitmeldungen)
    {
        _logger.LogTrace("{Method} ({zeitmeldungen})", nameof(AddZeitmeldungenAsync), zeitmeldungen);

        // Validation splits the input; any error returns at once, so one bad entry prevents saving
        // all the others.
        var (rueckgabe, gueltigeZeitmeldungen) = await ValidateZeitmeldungenAsync(montageauftragId, zeitmeldungen);
        if (rueckgabe.Error.Any())
            return rueckgabe;

        var zuordnungenTaetigkeitKostenart =  await _lohnartService.LoadZuordnungenTaetigkeitKostenartAsync();

        // `using var` disposes the transaction at method end, so an exception before Commit leaves
        // nothing committed.
        using var dbContextTransaction = _ctx.OpenSerializableTransaction();

        foreach (var zeitmeldung in gueltigeZeitmeldungen.ToList())
        {
            var zeiterfassung =
                await _zeiterfassungHelperService.CreateMontJournMonteureStundenEntityAsync(
                    montageauftragId, zeitmeldung, zuordnungenTaetigkeitKostenart);
            zeiterfassung.AusZeitApp = ZeitAppHerkunft.MobilerMonteurV2;
            _ctx.MontJournMonteureStunden.Add(zeiterfassung);
            // Saving after each insert makes the generated primary key available for ServerId on
            // the next line.
            await _ctx.SaveChangesAsync();

            // The id is written onto the same DTO objects held in gueltigeZeitmeldungen, which is
            // what lets the success list below carry the server ids.
            zeitmeldung.ServerId = zeiterfassung.MontJournMonteureStundenId;
        }

        dbContextTransaction.Commit();

        // Success entries are built only after the commit, pairing each client id with its new
        // server id.
        gueltigeZeitmeldungen.ToList().ForEach(x =>
            rueckgabe.Success.Add(new DtoZeiterfassungResultSuccess
            {
                ClientId = x.ClientId, ServerId = x.ServerId, PersonalNr = x.PersonalNr
            }));

        return rueckgabe;
    }

    private async Task<(DtoZeiterfassungResults, List<DtoZeitmeldung>)>
        ValidateZeitmeldungenAsync(
        int montageauftragId,
        IList<DtoZeitmeldung> zeitmeldungen)
    {
        _logger.LogTrace("{Method} ({montageauftragId}, {zeitmeldungen})", nameof(ValidateZeitmeldungenAsync), montageauftragId,
            zeitmeldungen);

        // The shared check returns the sets of invalid personnel numbers, activities and wage
        // types; the order-specific sets are filled in below.
        var invalideOjects = await _zeiterfassungValidationService.ValidateSharedPropertiesAsync(
            zeitmeldungen.ToList(), zeitmeldungen.Select(z => z.PersonalNr));

        // FirstOrDefaultAsync yields 0 when no order has this id, and then every entry's client id
        // is marked invalid.
        if (await _ctx.MontJourn.Where(m => m.MontJournId == montageauftragId).Select(m => m.MontJournId).FirstOrDefaultAsync() == 0)
        {
            invalideOjects.UngueltigeClientIdsFromMontageauftragNummer = zeitmeldungen.Select(z => z.ClientId).ToList();
        }

        // Only entries of kind Anwesend are accepted for orders; every other kind is rejected by
        // client id.
        invalideOjects.UngueltigeClientIdsFromMontageauftragArt = zeitmeldungen
            .Where(z => z.Vorgangsart != ArbeitszeitVorgangsart.Anwesend)
            .Select(z => z.ClientId)
            .ToList();

        // An entry is invalid if it matches any one criterion, e.g. a valid person with an unknown
        // wage type still fails.
        var ungueltigeZeitmeldungen = zeitmeldungen.Where(t =>
                invalideOjects.UngueltigePersonalNummern.Contains(t.PersonalNr) ||
                invalideOjects.UngueltigeTaetigkeiten.Contains(t.TaetigkeitSchluessel) ||
                invalideOjects.UngueltigeLohnarten.Contains(t.Lohnart) ||
                invalideOjects.UngueltigeClientIdsFromMontageauftragNummer.Contains(t.ClientId) ||
                invalideOjects.UngueltigeClientIdsFromMontageauftragArt.Contains(t.ClientId))
            .ToList();

        // Sorting by personnel number, then date, fixes the order in which entries are inserted
        // and receive ids.
        var gueltigeZeitmeldungen = zeitmeldungen
            .Except(ungueltigeZeitmeldungen)
            .OrderBy(z => z.PersonalNr)
            .ThenBy(z => z.Datum)
            .ToList();

        // Error entries are produced from the rejected list and the collected invalid sets.
        return (_zeiterfassungValidationService.SetReturnErrorsForInvalideZeitmeldungen(ungueltigeZeitmeldungen, invalideOjects), gueltigeZeitmeldungen);
    }

    /// <param name="montJournId">Id eines Montageauftrags (falls nur ein Auftrag interessiert, ansonsten alle)</param>
    private Task<List<DtoMobilerMonteurAuftragInfo>> LoadAuftragInfosOhneEinsaetzeAsync(int? montJournId)
    {
        _logger.LogTrace("{Method} ({montJournId})", nameof(LoadAuftragInfosOhneEinsaetzeAsync), montJournId);

        var mapperConfiguration = CreateMapper<DtoMobilerMonteurAuftragInfo>();
        // && binds tighter than ||, so with an id given the status and main-fitter conditions are
        // skipped. Without an id, only orders in status DurchfuehrungOk whose main fitter is the
        // current user pass. For example, id 42 returns order 42 in any status, and null returns
        // all of the user's completed orders.
        return _ctx.MontJourn
            .Where(m =>
                montJournId != null
                || m.Status == Status.DurchfuehrungOk
                && m.Hauptmonteur == _benutzerContext.Personalnummer)
            .Where(m => montJournId == null || m.MontJournId == montJournId)
            .ProjectTo<DtoMobilerMonteurAuftragInfo>(mapperConfiguration)
            .ToListAsync();
    }

    /// <inheritdoc cref="LoadAuftragInfosOhneEinsaetzeAsync(int?)"/>
    /// <param name="zusaetzlicheMappings">Falls contravariante Klasse (z. B. "DtoMobilerMonteurAuftragInfoMitEinsaezten") Mapping muss, optional mit Mittel-Klasse</param>
    private Task<List<TResult>> LoadAuftragInfosOhneEinsaetzeAsync<TResult>(
        int? montJournId,
        params Action<global::AutoMapper.IMapperConfigurationExpression>[] zusaetzlicheMappings)
        where TResult : DtoMobilerMonteurAuftragInfo
    {
        _logger.LogTrace(
            "{Method}<{TResult}> ({montJournId})",
            nameof(LoadAuftragInfosOhneEinsaetzeAsync),
            typeof(TResult),
            montJournId);

        // The extra mapping actions are passed to CreateMapper, so a derived result type can be
        // projected with its own maps.
        var mapperConfiguration = CreateMapper<TResult>(zusaetzlicheMappings);
        return _ctx.MontJourn
            .Where(m =>
                montJournId != null
                || m.Status == Status.DurchfuehrungOk
                && m.Hauptmonteur == _benutzerContext.Personalnummer)
            .Where(m => montJournId == null || m.MontJournId == montJournId)
            .ProjectTo<TResult>(mapperConfiguration)
            .ToListAsync();
    }
}
