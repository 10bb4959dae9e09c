/*
 * Carries out the mobile installer's actions on Montageauftrag records (rows of MontJourn):
 * deleting attachment kinds, reporting a job back, rejecting it, delegating it to another
 * installer, loading it for sync, creating it, and loading articles and stock postings. The write
 * paths follow one pattern: load the row by id, run Ensure… guard methods that throw
 * AlvedorInvalidOperationException, set the status fields together with EditDate and EditUser,
 * save, then add a logbook entry. Delete, reject and delegate do this inside a serializable
 * transaction that is committed only at the end. Database update failures are rethrown wrapped in
 * AlvedorInvalidOperationException with a German message naming the id.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Enums;
using Alvedor.Api.Service.Enums.MobilerMonteur;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Artikel;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Services.Mobilermonteur.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
  /// <summary>
  ///   This <see cref="MobilerMonteurService" /> provides functionality related to the mobile project installation.
  /// </summary>
  internal partial class MobilerMonteurService : IMobilerMonteurService
  {
    /// <summary>
    ///   Deletes the Massdaten of the Montageauftrag.
    /// </summary>
    /// <param name="montageauftragId">ID from the Montageauftrag, whose Massdaten should be deleted.</param>
    /// <param name="anhangArten">Selected Anhangarten.</param>
    public async Task DeleteAnhaengeAsync(int montageauftragId, AnhangArt[] anhangArten)
    {
      _logger.LogTrace("{Method} ({montageauftragId}, {anhangArten})", nameof(DeleteAnhaengeAsync), montageauftragId, anhangArten);

      // The transaction is opened outside the try block so the catch block can still roll it back.
      // The logbook entries and deletions for all requested kinds then commit together or not at
      // all.
      using var dbContextTransaction = _ctx.OpenSerializableTransaction();
      try
      {
        // For each kind, the logbook entry is written before that kind is deleted. An empty array
        // commits an empty transaction.
        foreach (var anhangArt in anhangArten)
        {
          await _mobilerMonteurLogbuchService.AddEintragAsync(montageauftragId, LogbuchStatus.AnhangartGeloescht, null,
                                                              $"{anhangArt} gelöscht");

          await _mobilerMonteurAnhangService.DeleteAnhangArtAsync(montageauftragId, anhangArt);
        }
        dbContextTransaction.Commit();
      }
      catch (Exception e)
      {
        // Any exception, not only database errors, is rolled back and rethrown wrapped, with the
        // original message appended to the German text.
        dbContextTransaction.Rollback(e);
        throw new AlvedorInvalidOperationException($"Die Anhänge zu Montageauftrag \"{montageauftragId}\" konnten nicht gelöscht werden: {e.Message}", e);
      }
    }

    /// <summary>
    ///   Setzt Montageauftrag(sstatus) auf 'Rueckgemeldet'.
    /// </summary>
    /// <param name="montageauftragId">ID from the Montageauftrag.</param>
    /// <returns><see cref="DtoResultBase" />.</returns>
    public async Task<DtoResultBase> SetMontageauftragRueckgemeldetAsync(int montageauftragId)
    {
      _logger.LogTrace("{Method} ({montageauftragId})", nameof(SetMontageauftragRueckgemeldetAsync), montageauftragId);

      try
      {
        // FirstOrDefaultAsync yields null when no row has this id. The guard methods below turn
        // that null into an exception.
        var entity = await _ctx.MontJourn
                              .Where(m => m.MontJournId == montageauftragId)
                              .FirstOrDefaultAsync();

        // Existence is checked first so a missing row gets the "not present" message.
        // EnsureMontageauftragBeimMobMonteur would also throw on null, but with the "not issued"
        // text.
        EnsureMontageauftragVorhanden(montageauftragId, entity);
        EnsureMontageauftragBeimMobMonteur(montageauftragId, entity);
        // The main installer is checked against the Personalnummer of the current user, so only
        // the current user's own job can be reported back.
        EnsureHauptmonteurMontageauftrag(entity, _benutzerContext.Personalnummer);

        // Both status fields are set. Status is the office-side state and MOBStatus is the state
        // for the mobile client.
        entity.Status = Status.Rueckgemeldet;
        entity.MOBStatus = MobStatus.Rueckgemeldet;
        entity.EditDate = DateTime.Now;
        entity.EditUser = _benutzerContext.Anmeldekuerzel;
        // The status change is persisted here, before the logbook entry and deletions below. No
        // transaction is open, so a failure in those later steps does not undo it.
        await _ctx.SaveChangesAsync();

        await _mobilerMonteurLogbuchService.AddEintragAsync(montageauftragId, LogbuchStatus.AuftragRueckgemeldet);

        await DeleteExistingUnterschriftenFromMontageauftragAsync(montageauftragId);
        await DeleteExistingOneWayDokumenteFromMontageauftragAsync(montageauftragId);

        // A failure while closing the appointment is caught and returned as a success result
        // carrying the error text. The outer catch handles only DbUpdateException, so other
        // exceptions from earlier steps pass through unwrapped.
        try
        {
          // Jobs without a linked appointment skip this step.
          if (entity.TerminId.HasValue)
            await _terminService.SaveStatusAsync(entity.TerminId, TerminStatus.Abgeschlossen);
        }
        catch (Exception e)
        {
          return new DtoResultSuccess<string>("Der Montagauftrag wurde erfolgreich rückgemeldet, jedoch konnte der Termin nicht gespeichert werden:\r\n" + e.Message);
        }

        return new DtoResultSuccess();
      }
      catch (DbUpdateException e)
      {
        throw new AlvedorInvalidOperationException($"Der Montageauftrag mit der Id: {montageauftragId} konnte nicht geaendert werden.", e);
      }
    }

    /// <summary>
    ///   Setzt Montageauftrag auf 'abgelehnt'
    /// </summary>
    /// <param name="montageauftragId">Id from the Montageauftrag.</param>
    public async Task RejectMontageauftragAsync(int montageauftragId)
    {
      _logger.LogTrace("{Method} ({montageauftragId})", nameof(RejectMontageauftragAsync), montageauftragId);

      // The reject right is checked before any data is read or a transaction is opened.
      await _rechtService.EnsureZugriffAsync(Recht.MobilerMonteurMontageauftragAblehnen, RechtLevel.Bearbeiten);
      try
      {
        using var dbContextTransaction = _ctx.OpenSerializableTransaction();

        var entity = await _ctx.MontJourn
                              .Where(m => m.MontJournId == montageauftragId)
                              .FirstOrDefaultAsync();
        EnsureMontageauftragVorhanden(montageauftragId, entity);
        EnsureMontageauftragBeimMobMonteur(montageauftragId, entity);

        entity.EditDate = DateTime.Now;
        entity.EditUser = _benutzerContext.Anmeldekuerzel;
        // Clearing Hauptmonteur and setting Status back to Zugewiesen takes the job away from the
        // mobile installer. MOBStatus Aendern marks it for the client as changed.
        entity.Hauptmonteur = null;
        entity.Status = Status.Zugewiesen;
        entity.MOBStatus = MobStatus.Aendern;
        await _ctx.SaveChangesAsync();

        await _mobilerMonteurLogbuchService.AddEintragAsync(montageauftragId, LogbuchStatus.AuftragRueckgemeldet);

        dbContextTransaction.Commit();
      }
      catch (DbUpdateException e)
      {
        throw new AlvedorInvalidOperationException($"Der Montageauftrag mit der Id: {montageauftragId} konnte nicht abgelehnt werden.", e);
      }
    }

    /// <summary>
    ///   Delegiert den Montageauftrag an AufPersonalNr.
    /// </summary>
    /// <param name="montageauftragId">Id</param>
    /// <param name="vonPersonalNr">PersonalNr of VonMonteur</param>
    /// <param name="aufPersonalNr">PersonalNr of AufMonteur</param>
    /// <param name="termin">Information for the <see cref="DtoTermin" /></param>
    public async Task DelegateMontageauftragAsync(int montageauftragId, int vonPersonalNr, int aufPersonalNr,
                                                  DtoTermin termin)
    {
      _logger.LogTrace("{Method} ({montageauftragId}, {vonPersonalNr}, {aufPersonalNr}, {termin})",
                       nameof(DelegateMontageauftragAsync), montageauftragId, vonPersonalNr, aufPersonalNr, termin);

      // Delegating is guarded by the view-edit right, not by a right specific to delegation.
      await _rechtService.EnsureZugriffAsync(Recht.MobilerMonteurMaDatenUndProtokollView, RechtLevel.Bearbeiten); // View Bearbeiten
      try
      {
        using var dbContextTransaction = _ctx.OpenSerializableTransaction();

        var entity = await _ctx.MontJourn
                              .Where(m => m.MontJournId == montageauftragId)
                              .FirstOrDefaultAsync();

        // The target Personalnummer is validated against the source before the record is checked
        // at all.
        EnsureDelegierenAufPersonalnummer(vonPersonalNr, aufPersonalNr);
        EnsureMontageauftragVorhanden(montageauftragId, entity);
        EnsureMontageauftragBeimMobMonteur(montageauftragId, entity);
        // The source installer passed by the caller, not the current user, must be the job's main
        // installer.
        EnsureHauptmonteurMontageauftrag(entity, vonPersonalNr);
        // The given appointment must belong to this job.
        EnsureMontageauftragMitTerminVerknuepft(termin, entity);

        // The recipient must be licensed for the mobile installer before any field is changed.
        await EnsureMontageauftragEmpfaengerLizenziertFuerMobMonteurAsync(aufPersonalNr);

        entity.EditDate = DateTime.Now;
        entity.EditUser = _benutzerContext.Anmeldekuerzel;
        // Only the main installer changes. Status stays AusgegebenMobilerMonteur, so the job
        // remains issued to the mobile installer, now with a different owner.
        entity.Hauptmonteur = aufPersonalNr;

        entity.MOBStatus = MobStatus.Aendern; // MobStatus wird zurueck gesetzt, damit der Auftrag neu synchronisiert werden muss.
        await _ctx.SaveChangesAsync();

        // The appointment is reassigned after the row is saved but before Commit.
        await SaveDelegatedTerminAsync(vonPersonalNr, aufPersonalNr, termin);

        await _mobilerMonteurLogbuchService.AddEintragAsync(montageauftragId, LogbuchStatus.Delegiert);

        dbContextTransaction.Commit();
      }
      catch (DbUpdateException e)
      {
        throw new AlvedorInvalidOperationException($"Der Montageauftrag mit der Id: {montageauftragId} konnte nicht delegiert werden.", e);
      }
    }

    /// <summary>
    ///   Lädt den Montageauftrag
    /// </summary>
    /// <param name="montageauftragId">Montageauftragnummer - Projektnummer der Montage.</param>
    /// <returns>Transport-Objekt <see cref="DtoMobilerMonteurAuftragInfoKomplett" /> mit allen benötigten Montige-Informationen.</returns>
    public async Task<DtoMobilerMonteurAuftragInfoKomplett> LoadMontageauftragForSyncAsync(int montageauftragId)
    {
      _logger.LogTrace("{Method} ({montageauftragId})", nameof(LoadMontageauftragForSyncAsync), montageauftragId);

      // The mapping copies DtoMobilerMonteurAuftragInfo into the complete DTO and ignores
      // Positionen. The positions are filled separately below. If no row matches,
      // AlvedorDataException is thrown.
      var montageauftrag = (await LoadAuftragInfosAsync<DtoMobilerMonteurAuftragInfoKomplett>(montageauftragId,
                                                                                              cfg =>
                                                                                              {
                                                                                                cfg.CreateMap<DtoMobilerMonteurAuftragInfo, DtoMobilerMonteurAuftragInfoKomplett>();
                                                                                                cfg.ForAllPropertyMaps(pm => pm.DestinationName == nameof(DtoMobilerMonteurAuftragInfoKomplett.Positionen), (pm, opt) => opt.Ignore());
                                                                                              }))
                               .FirstOrDefault()
        ?? throw new AlvedorDataException($"Der Montageauftrag zu Id {montageauftragId} wurde nicht gefunden.");


      // Positions and attachments are looked up by the job number, so a job with a null or empty
      // number is returned without them.
      if (!string.IsNullOrEmpty(montageauftrag.MontageauftragNummer))
      {
        montageauftrag.Positionen = await _montageauftragPositionService.LoadPositionenAsync(montageauftrag.MontageauftragNummer, true);

        montageauftrag.Anhaenge = await LoadListeAnhaengeAsync(montageauftrag.MontageauftragNummer);
      }

      // Every load writes a logbook entry that the job was transferred to the client, so repeated
      // syncs add repeated entries.
      await _mobilerMonteurLogbuchService.AddEintragAsync(montageauftragId, LogbuchStatus.AnClientUebertragen);

      return montageauftrag;
    }

    /// <summary>
    /// Throws both for a null entity and for any status other than AusgegebenMobilerMonteur.
    /// </summary>
    public void EnsureMontageauftragBeimMobMonteur(int montageauftragId, MontJourn entity)
    {
      if (entity is null || entity.Status != Status.AusgegebenMobilerMonteur)
        throw new AlvedorInvalidOperationException($"Der Montageauftrag mit der Id {montageauftragId} ist nicht an den mob. Monteur ausgegeben!");
    }

    /// <summary>
    /// Throws only for null; the status is not checked here.
    /// </summary>
    public void EnsureMontageauftragVorhanden(int montageauftragId, MontJourn entity)
    {
      if (entity is null)
        throw new AlvedorInvalidOperationException($"Der Montageauftrag mit der Id {montageauftragId} ist nicht vorhanden oder noch nicht angelegt!");
    }

    /// <summary>
    ///   Tries to create a new Montageauftrag.
    /// </summary>
    /// <param name="montageauftrag">The new Montageauftrag</param>
    /// <returns>The Montageauftrag-Id, which has been created new Montageauftrag-Id</returns>
    public async Task<int> AddMontageauftragAsync(DtoMobilerMonteurAuftragImport montageauftrag)
    {
      _logger.LogTrace("{Method} ({montageauftrag})", nameof(AddMontageauftragAsync), montageauftrag);

      // A duplicate job number is rejected before anything is written.
      await _montageAuftragHelperService.EnsureMontageauftragsNummerNochNichtVorhandenAsync(montageauftrag.MontageauftragNummer);

      // A missing appointment is replaced by an empty one, so AddTerminAsync and the Termin fields
      // below always get an object. The appointment is created before the row, without a
      // transaction.
      montageauftrag.Termin ??= new DtoTermin();
      var terminId = await AddTerminAsync(montageauftrag);

      // Several fields are fixed regardless of input: Vorgangsart Angebotsprojekt, empty
      // VorgangsNr and WAnlagenNr, Status AusgegebenMobilerMonteur, MOBStatus Neu and
      // AuftrErledigt OK. The current user becomes main installer, and a missing Abteilungsnummer
      // becomes 0.
      var newMontjourn = new MontJourn()
      {
        Montageauftragsnummer = montageauftrag.MontageauftragNummer,
        VorgangsNr = string.Empty,
        Vorgangsart = Vorgangsart.Angebotsprojekt,
        WAnlagenNr = string.Empty,
        Betreff = montageauftrag.Betreff,
        Bemerkung = montageauftrag.Bemerkung,
        AdrNrGes = montageauftrag.Adresse?.AdrNrGes,
        Vorname = montageauftrag.Adresse?.Vorname,
        Zusatz = montageauftrag.Adresse?.Zusatz,
        Name = montageauftrag.Adresse?.Name,
        Strasse = montageauftrag.Adresse?.Strasse,
        PLZ = montageauftrag.Adresse?.Ort.Plz,
        Ort = montageauftrag.Adresse?.Ort.Ort,
        AuftrGeber = montageauftrag.Auftraggeber,
        TerminId = terminId,  // Termin wurde bereits davor angelegt.
        Termin = montageauftrag.Termin?.TerminVon,
        TerminBis = montageauftrag.Termin?.TerminBis,
        Status = Status.AusgegebenMobilerMonteur,
        Hauptmonteur = _benutzerContext.Personalnummer,
        CreateDate = DateTime.Now,
        CreateUser = _benutzerContext.Anmeldekuerzel,
        MontageauftragsArt = Auftragsart.Montageauftrag,
        MOBStatus = MobStatus.Neu,
        AbtNr = montageauftrag.Abteilungsnummer ?? 0,
        AuftrErledigt = Abschlussart.OK,
        Kontakt1 = montageauftrag.Kontakt1,
        Kontakt2 = montageauftrag.Kontakt2,
        Kontakt3 = montageauftrag.Kontakt3,
        RechName = montageauftrag.RechName,
        RechVorname = montageauftrag.RechVorname,
        RechZusatz = montageauftrag.RechZusatz,
        RechStrasse = montageauftrag.RechStrasse,
        RechPLZ = montageauftrag.RechPLZ,
        RechOrt = montageauftrag.RechOrt
      };

      _ctx.MontJourn.Add(newMontjourn);
      // SaveChangesAsync fills the generated MontJournId, which the logbook entry and the return
      // value below depend on.
      await _ctx.SaveChangesAsync();

      // The logbook entry takes the creation time supplied by the client rather than the server
      // time.
      await _mobilerMonteurLogbuchService.AddEintragAsync(newMontjourn.MontJournId, LogbuchStatus.AuftragAngelegt, montageauftrag.AnlageZeitpunkt);

      return newMontjourn.MontJournId;

    }

    /// <summary>
    ///   Loads the artikel of a katalog for the mobile project installation.
    /// </summary>
    /// <param name="katalog">The katalog whose artikel should be loaded.</param>
    /// <param name="offset">Number of artikel to skip.</param>
    /// <param name="count">Number of artikel to load.</param>
    /// <returns>The artikel as <see cref="DtoArtikel"/>.</returns>
    public async Task<IEnumerable<DtoArtikel>> LoadArtikelAsync(string katalog, int offset, int count)
    {
      _logger.LogTrace("{Method} ({katalog}, {offset}, {count})", nameof(LoadArtikelAsync), katalog, offset, count);

      // The catalog sync settings are loaded on every call and passed to the article service
      // together with the paging values. For example, offset 100 and count 50 ask for the articles
      // after the first hundred, fifty at most.
      var katalogSyncEinstellungen = await _artikelSyncSettingService.LoadKatalogSyncEinstellungenAsync();
      return await _mobilerMonteurArtikelService.LoadArtikelAsync(katalog, katalogSyncEinstellungen, offset, count);
    }

    /// <summary>
    ///   Lädt die Lagerbuchungen der Montageauftragsposition. 
    /// </summary>
    public async Task<IEnumerable<DtoMontageauftragPositionLager>> LoadPositionLagerbuchungenAsync(string montageauftragnummer)
    {
      _logger.LogTrace("{Method} ({montageauftragnummer})", nameof(LoadPositionLagerbuchungenAsync), montageauftragnummer);

      // The job number is validated before its stock postings are queried.
      await _montageAuftragHelperService.ValidateMontageauftragAsync(montageauftragnummer);

      // ProjectTo turns the mapping into the SQL select itself, so only the mapped columns are
      // read. The mapper configuration is built anew on each call through the factory.
      var result = await _ctx.MontJournPosLager
        .Where(p => p.PosProj == montageauftragnummer)
        .ProjectTo<DtoMontageauftragPositionLager>(_mapperConfigurationFactory.Create(cfg =>
        {
          // Properties whose names differ between entity and DTO are mapped explicitly. The
          // remaining properties are matched by name.
          cfg.CreateMap<MontJournPosLager, DtoMontageauftragPositionLager>()
            .ForMember(d => d.Positionkey, opt => opt.MapFrom(e => e.PosKey))
            .ForMember(d => d.Montageauftragsnummer, opt => opt.MapFrom(e => e.PosProj))
            .ForMember(d => d.Buchungsart, opt => opt.MapFrom(e => e.BuchungsArt))
            .ForMember(d => d.Buchungsmenge, opt => opt.MapFrom(e => e.BuchungsMenge))
            .ForMember(d => d.Baustellenlagerbeleg, opt => opt.MapFrom(e => e.BstLagerProjektBeleg))
            .ForMember(d => d.BaustellenlagerBuchungsid, opt => opt.MapFrom(e => e.BstLagerBuchungId));
        })).ToListAsync();

      return result;
    }
  }
}
