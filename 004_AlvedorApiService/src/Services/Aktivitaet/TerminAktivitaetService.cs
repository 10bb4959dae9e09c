/*
 * Keeps the appointment linked to an activity in step with changes to that activity: its title,
 * status, time range, owner, participants and type. Most update methods return without doing
 * anything unless the activity is an appointment activity with a TerminId, and they hand the
 * actual write to ITerminService. CreateNeuenTerminAsync builds a new appointment from the
 * activity as loaded through the context and saves it. It then adds participants through
 * AktualisiereTerminTeilnehmerAsync and stores the new TerminId on the activity in a second save.
 * Participants are identified by personnel number, user name or device.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using AutoMapper;

using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Aktivitaet;
using Alvedor.Api.Model.Values.Termindaten;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Aktivitaet;

internal class TerminAktivitaetService : ITerminAktivitaetService
{
  private readonly ILogger<TerminAktivitaetService> _logger;
  private readonly ITerminService _terminService;
  private readonly IPersonalHelper _personalHelper;
  private readonly IAktivitaetenArtService _aktivitaetenArtService;
  private readonly IAlvedorContext _ctx;

  public TerminAktivitaetService(
    ILogger<TerminAktivitaetService> logger,
    ITerminService terminService,
    IPersonalHelper personalHelper,
    IAktivitaetenArtService aktivitaetenArtService,
    IAlvedorContext ctx)
  {
    _logger = logger;
    _terminService = terminService;
    _personalHelper = personalHelper;
    _aktivitaetenArtService = aktivitaetenArtService;
    _ctx = ctx;
  }

  /// <summary>
  /// Writes the appointment title built from the activity type and the given subject. Activities
  /// without an appointment are skipped.
  /// </summary>
  public async Task AktualisiereTerminBetreffAsync(DtoAktivitaetProperties aktivitaet, int artId, string betreff)
  {
    _logger.LogTrace("{Method} ({aktivitaet},{artId}, {betreff})", nameof(AktualisiereTerminBetreffAsync), aktivitaet, artId, betreff);

    if (!aktivitaet.IsTerminaktivitaet || !aktivitaet.TerminId.HasValue)
    {
      return;
    }

    var termintitel = await BuildBetreffAsync(artId, betreff);

    await _terminService.SaveTerminBetreffAsync(aktivitaet.TerminId.Value, termintitel);
  }

  /// <summary>
  /// The title is "Art: Betreff"; for example, type "Telefonat" and subject "Rückruf" give
  /// "Telefonat: Rückruf". If no type is found for artId, the subject is used unchanged.
  /// </summary>
  private async Task<string> BuildBetreffAsync(int artId, string betreff)
  {
    var artDto = await _aktivitaetenArtService.LoadArtAsync(artId);

    return artDto is null
      ? betreff
      : artDto.Art + ": " + betreff;
  }

  /// <summary>
  /// Nothing is written when the status equals BisherigerStatus. Only Erledigt maps to Fixiert;
  /// every other status, including null, maps to Neu.
  /// </summary>
  public Task AktualisiereTerminStatusAsync(DtoAktivitaetProperties aktivitaet, AktivitaetStatus? status)
  {
    _logger.LogTrace("{Method} ({aktivitaet}, {status})", nameof(AktualisiereTerminStatusAsync), aktivitaet, status);

    if (!aktivitaet.IsTerminaktivitaet || !aktivitaet.TerminId.HasValue || aktivitaet.BisherigerStatus == status)
    {
      return Task.CompletedTask;
    }

    return _terminService.SaveStatusAsync(aktivitaet.TerminId, status is AktivitaetStatus.Erledigt ? TerminStatus.Fixiert : TerminStatus.Neu);
  }

  /// <summary>
  /// A null von or bis means the stored TerminVon or TerminBis is kept. When only one bound is
  /// given, it is checked against the stored other bound before saving.
  /// </summary>
  public Task AktualisiereTerminZeitpunktAsync(DtoAktivitaetProperties aktivitaet, DateTime? von, DateTime? bis)
  {
    _logger.LogTrace("{Method} ({aktivitaet}, {von}, {bis})", nameof(AktualisiereTerminZeitpunktAsync), aktivitaet, von, bis);

    // Wenn keine Aktualisierung stattfindet, nichts tun.
    if (!aktivitaet.IsTerminaktivitaet || !aktivitaet.TerminId.HasValue)
    {
      return Task.CompletedTask;
    }

    if (!von.HasValue && !bis.HasValue)
    {
      return Task.CompletedTask;
    }

    // With both bounds given, the stored values are not consulted: a start later than the end is
    // rejected, otherwise both are saved directly.
    if (von.HasValue && bis.HasValue)
    {
      if (von.HasValue && bis.HasValue && von.Value > bis.Value)
      {
        throw new AlvedorInvalidOperationException("Der Terminbeginn darf nicht vor dem Ende liegen.");
      }

      return _terminService.SaveTerminAsync(aktivitaet.TerminId.Value, von.Value, bis.Value);
    }

    // Setting only the start requires a stored end to combine it with.
    if (von.HasValue && !bis.HasValue)
    {
      if (aktivitaet.TerminBis is null)
      {
        throw new AlvedorInvalidOperationException("Es darf kein Von-Zeitpunkt gesetzt werden, wenn kein Bis-Zeitpunkt definiert ist.");
      }
    }

    if (von.HasValue)
    {
      // Example: stored end 10:00 and new start 11:00 throws. A null stored end cannot reach this
      // point, because the check above has already thrown.
      if (von.Value > aktivitaet.TerminBis)
      {
        throw new AlvedorInvalidOperationException("Es darf kein Von-Zeitpunkt gesetzt werden, wenn der Bis-Zeitpunkt aus der Aktivität davor liegt.");
      }
    }

    // Mirror case: setting only the end requires a stored start, and the new end must not be
    // earlier than that start.
    if (bis.HasValue && !von.HasValue)
    {
      if (aktivitaet.TerminVon is null)
      {
        throw new AlvedorInvalidOperationException("Es darf kein Bis-Zeitpunkt gesetzt werden, wenn kein Von-Zeitpunkt definiert ist.");
      }
    }

    if (bis.HasValue)
    {
      if (bis.Value < aktivitaet.TerminVon)
      {
        throw new AlvedorInvalidOperationException("Es darf kein Bis-Zeitpunkt gesetzt werden, wenn der Von-Zeitpunkt aus der Aktivität danach liegt.");
      }
    }

    // The null-forgiving operators hold because every path that reaches this point has a value for
    // each bound, either passed in or checked above. Example: stored 09:00–10:00 and bis = 11:00
    // gives 09:00–11:00.
    var terminvon = (von ?? aktivitaet.TerminVon)!.Value;
    var terminbis = (bis ?? aktivitaet.TerminBis)!.Value;

    return _terminService.SaveTerminAsync(aktivitaet.TerminId.Value, terminvon, terminbis);
  }

  public async Task AktualisiereTerminEigentuemerAsync(DtoAktivitaetProperties aktivitaet, string? neuerEigentuemer)
  {
    _logger.LogTrace("{Method} ({aktivitaet}, {eigentuemer})", nameof(AktualisiereTerminEigentuemerAsync), aktivitaet, neuerEigentuemer);

    // string.Equals is an ordinal comparison, so owner abbreviations that differ only in case
    // count as a change.
    if (!aktivitaet.IsTerminaktivitaet || !aktivitaet.TerminId.HasValue || string.Equals(aktivitaet.AktuellerEigentuemer, neuerEigentuemer))
    {
      return;
    }

    // Both participant records are built before either write. The old owner is removed before the
    // new one is added.
    var alterBenutzer = await BuildTeilnehmerBenutzerAsync(aktivitaet.TerminId.Value, aktivitaet.AktuellerEigentuemer);
    var neuerBenutzer = await BuildTeilnehmerBenutzerAsync(aktivitaet.TerminId.Value, neuerEigentuemer!);

    await _terminService.RemoveTeilnehmerAsync(alterBenutzer);
    await _terminService.AddTeilnehmerAsync(neuerBenutzer);
  }

  /// <summary>
  /// Works only when the type creates appointments (not null, not Nein) and terminId is neither 0
  /// nor -1. With terminAnlegen true, each user is added unless the appointment already contains
  /// them; with false, each user is removed.
  /// </summary>
  public async Task AktualisiereTerminTeilnehmerAsync(int? terminId, ArtTerminAktivitaet? artTerminAktivitaet, bool terminAnlegen, IEnumerable<WflowUsers> teilnehmer)
  {
    _logger.LogTrace("{Method} ({terminId}, {artTerminAktivitaet}, {terminAnlegen}, {teilnehmer})", nameof(AktualisiereTerminTeilnehmerAsync), terminId, artTerminAktivitaet, teilnehmer, terminAnlegen);

    if (artTerminAktivitaet is not null && artTerminAktivitaet is not ArtTerminAktivitaet.Nein && (terminId.HasValue && terminId is not (0 or -1)))
    {
      foreach (var user in teilnehmer)
      {
        // Devices use BenutzerId directly as their number. All other users go through the
        // personnel number lookup.
        DtoTerminTeilnehmer aktivitaetTeilnehmer = user.Art == UserArt.Geraet
          ? BuildTeilnehmerGeraet(terminId!.Value, user.BenutzerId!)
          : await BuildTeilnehmerBenutzerAsync(terminId!.Value, user.BenutzerId!);

        if (terminAnlegen)
        {
          if (!await _terminService.TerminContainsTeilnehmerAsync(aktivitaetTeilnehmer))
          {
            await _terminService.AddTeilnehmerAsync(aktivitaetTeilnehmer);
          }
        }
        else
        {
          await _terminService.RemoveTeilnehmerAsync(aktivitaetTeilnehmer);
        }
      }
    }
  }

  /// <summary>
  /// Chooses one of four cases by comparing the old state (aktivitaet.IsTerminaktivitaet) with the
  /// new type (artDto.IsTermin). An unknown artId changes nothing.
  /// </summary>
  public async Task AktualisiereTerminArtAsync(DtoAktivitaetProperties aktivitaet, int artId, bool terminErhalten)
  {
    _logger.LogTrace("{Method} ({aktivitaet}, {artId}, {terminErhalten})", nameof(AktualisiereTerminArtAsync), aktivitaet, artId, terminErhalten);

    var artDto = await _aktivitaetenArtService.LoadArtAsync(artId);

    // Manipulation hier nicht vorgesehen.
    if (artDto is null)
    {
      return;
    }

    // Alt: Termin
    // Neu: Termin
    // -> Termintitel aktualisieren
    if (aktivitaet.IsTerminaktivitaet)
    {
      if (artDto.IsTermin)
      {
        // The title uses the activity's stored Betreff together with the new type name.
        await _terminService.SaveTerminBetreffAsync(aktivitaet.TerminId!.Value, artDto.Art + ": " + aktivitaet.Betreff);
        return;
      }
    }
    // Alt: Aktivität
    // Neu: Aktivität
    // -> nichts zu tun
    else if (!artDto.IsTermin)
    {
      return;
    }

    // Alt: Termin
    // Neu: Aktivität
    // -> evtl. vorhandenen Termin löschen
    if (!artDto.IsTermin)
    {
      // The activity's link is cleared before the appointment is deleted, so the activity never
      // points at a removed appointment. With terminErhalten the appointment stays but is no
      // longer linked.
      await LooseTerminVerknuepfungAsync(aktivitaet.AktivitaetId);

      if (!terminErhalten)
      {
        await DeleteTerminAsync(aktivitaet.TerminId!.Value);
      }
    }
    // Alt: Aktivität
    // Neu: Termin
    // -> neuen Termin erzeugen
    else
    {
      await CreateNeuenTerminAsync(aktivitaet.AktivitaetId, artDto.TerminAktivitaet!.Value);
    }
  }

  /// <summary>
  /// Without von and bis, the appointment runs from now to 30 minutes later; for example, a call at
  /// 14:00 gives 14:00–14:30. If no activity has the id, nothing is created.
  /// </summary>
  public async Task CreateNeuenTerminAsync(int aktivitaetId, ArtTerminAktivitaet terminArt, DateTime? von = null, DateTime? bis = null)
  {
    _logger.LogTrace("{Method} ({aktivitaetId}, {terminArt}, {von}, {bis})", nameof(CreateNeuenTerminAsync), aktivitaetId, terminArt, von, bis);

    var aktivitaet = await _ctx.WflowAktivitaeten
      .Include(a => a.Art)
      .Include(a => a.Users)
      .FirstOrDefaultAsync(a => a.AktivitaetenId == aktivitaetId);

    if (aktivitaet is null)
    {
      return;
    }

    // The title joins type and subject, replaces CRLF with a space, trims it and passes it through
    // ShortenString(255). InternExtern is true only for type Intern. Activity statuses outside the
    // four listed map to Ungefixt.
    MontStrgTermine terminStub = new()
    {
      AdresseKuerzel = aktivitaet.AdrNrGes,
      TerminArt = TerminArt.WorkFlow,
      TerminVon = von ?? DateTime.Now,
      TerminBis = bis ?? DateTime.Now.AddMinutes(30),
      InternExtern = aktivitaet.Art.TerminAktivitaet == ArtTerminAktivitaet.Intern,
      TypNr = aktivitaet.VorgangsNr,
      Private = aktivitaet.Privat == true,
      WartMK = 0,
      WartTerminNr = string.Empty,
      Art = MontStrgTermine.MontStrgTermineArt.WorkFlow,
      Kurzbezeichnung = (aktivitaet.Art.Art + ": " + aktivitaet.Betreff).Replace("\r\n", " ").Trim().ShortenString(255),
      Status = aktivitaet.Status switch
      {
        AktivitaetStatus.Neu => TerminStatus.Neu,
        AktivitaetStatus.InBearbeitung => TerminStatus.Geaendert,
        AktivitaetStatus.WarteAufExterneBuchung => TerminStatus.Zugesagt,
        AktivitaetStatus.Erledigt => TerminStatus.Fixiert,
        _ => TerminStatus.Ungefixt,
      },
    };

    //BTyp
    switch (aktivitaet.Vorgang)
    {
      // For project, customer and fitter processes only Typ is set and BTyp keeps its initial
      // value. Other processes match the type name, lowercased, against the built-in appointment
      // types with BTyp 0.
      case AktivitaetVorgangsart.Projekt:
        terminStub.Typ = TerminTyp.Projekt;
        break;
      case AktivitaetVorgangsart.Kunde:
        terminStub.Typ = TerminTyp.Regie;
        break;
      case AktivitaetVorgangsart.Monteur:
        terminStub.Typ = TerminTyp.Wartung;
        break;
      default:
        switch (aktivitaet.Art.Art.ToLower())
        {
          case "projekt":
            terminStub.Typ = TerminTyp.Projekt;
            terminStub.BTyp = 0;
            break;
          case "regie":
            terminStub.Typ = TerminTyp.Regie;
            terminStub.BTyp = 0;
            break;
          case "wartung":
            terminStub.Typ = TerminTyp.Wartung;
            terminStub.BTyp = 0;
            break;
          case "urlaub":
            terminStub.Typ = TerminTyp.Urlaub;
            terminStub.BTyp = 0;
            break;
          case "krank":
            terminStub.Typ = TerminTyp.Krank;
            terminStub.BTyp = 0;
            break;
          case "schule":
            terminStub.Typ = TerminTyp.Schule;
            terminStub.BTyp = 0;
            break;
          case "telefonat":
            terminStub.Typ = TerminTyp.Telefonat;
            terminStub.BTyp = 0;
            break;
          case "sonstige":
            terminStub.Typ = TerminTyp.Allgemein;
            terminStub.BTyp = 0;
            break;
          default:
            // For any other type name, a user-defined BTyp is looked up by that name. A missing
            // entry becomes -1 and falls back to Allgemein with BTyp 0.
            terminStub.Typ = TerminTyp.Benutzerdefiniert;
            terminStub.BTyp = await LoadTerminBTypAsync(aktivitaet.Art.Art) ?? -1;
            if (terminStub.BTyp == -1)
            {
              terminStub.Typ = TerminTyp.Allgemein;
              terminStub.BTyp = 0;
            }

            break;
        }

        break;
    }

    _ctx.Attach(terminStub);

    // This first save writes the appointment, so that TerminId is available for the participants
    // and the activity link below.
    await _ctx.SaveChangesAsync();

    // Participants are the activity users flagged TerminAnlegen plus the owner as Vorstandsuser.
    // Adding a participant checks whether the appointment already contains them.
    var users = aktivitaet.Users
      .Where(u => u.TerminAnlegen.GetValueOrDefault())
      .ToList();

    users.Add(new()
    {
      BenutzerId = aktivitaet.EigentuemerId,
      Art = UserArt.Vorstandsuser
    });

    await AktualisiereTerminTeilnehmerAsync(terminStub.TerminId, aktivitaet.Art.TerminAktivitaet, true, users.Distinct());

    // The second save stores the link from the activity to the new appointment.
    aktivitaet.TerminId = terminStub.TerminId;

    await _ctx.SaveChangesAsync();
  }

  public Task<int> SaveTerminAsync(DtoTermin termin, bool createInternalTransaction, bool ignoreCreateUserCheck = false)
  {
    _logger.LogTrace("{Method} ({termin}, {createInternalTransaction}, {ignoreCreateUserCheck})", nameof(SaveTerminAsync), termin, createInternalTransaction, ignoreCreateUserCheck);

    return _terminService.SaveTerminAsync(termin, createInternalTransaction, ignoreCreateUserCheck);
  }

  /// <summary>
  /// Reads the settings entry of kind TerminArt whose Bezeichnung equals the type name. An ArtId of
  /// 0 and a missing entry both yield null, which the caller treats as no user-defined type.
  /// </summary>
  private Task<int?> LoadTerminBTypAsync(string art)
  {
    _logger.LogTrace("{Method} ({art})", nameof(LoadTerminBTypAsync), art);

    return _ctx.MontStrgEinstellungen
      .Where(t => t.Art == MontStrgEinstellungArt.TerminArt)
      .Where(t => t.Bezeichnung == art)
      .Select(t => t.ArtId != 0 ? t.ArtId : (int?)null)
      .FirstOrDefaultAsync();
  }

  private Task DeleteTerminAsync(int terminId)
  {
    _logger.LogTrace("{Method} ({terminId})", nameof(DeleteTerminAsync), terminId);

    // The stub carries only the key of the appointment to delete.
    return _ctx.DeleteAsync(new MontStrgTermine
    {
      TerminId = terminId
    });
  }

  /// <summary>
  /// A personnel number of 0 means none exists, so the user abbreviation is used instead. For
  /// example, "ABC" with number 42 gives Personalnummer "42", while with 0 it gives Username "ABC".
  /// </summary>
  private async Task<DtoTerminTeilnehmer> BuildTeilnehmerBenutzerAsync(int terminId, string benutzerkuerzel)
  {
    _logger.LogTrace("{Method} ({benutzerkuerzel})", nameof(BuildTeilnehmerBenutzerAsync), benutzerkuerzel);

    var personalnummer = await _personalHelper.GetPersonalnummerAsync(benutzerkuerzel);
    var art = personalnummer == 0 ? Persart.Username : Persart.Personalnummer;
    var persNr = art == Persart.Personalnummer ? personalnummer.ToString() : benutzerkuerzel;

    return new()
    {
      PersArt = art,
      PersNr = persNr,
      TerminId = terminId,
    };
  }

  private DtoTerminTeilnehmer BuildTeilnehmerGeraet(int terminId, string geraet)
  {
    _logger.LogTrace("{Method} ({geraet})", nameof(BuildTeilnehmerGeraet), geraet);

    return new()
    {
      PersArt = Persart.Geraet,
      PersNr = geraet,
      TerminId = terminId,
    };
  }

  /// <summary>
  /// Entkoppeln des übergebenen Termins aus der übergebenen Aktivität.
  /// </summary>
  /// <param name="aktivitaetId">ID der Aktivität, deren Termin-Feld geleert werden soll.</param>
  /// <returns>Asynchroner Vorgang.</returns>
  private async Task LooseTerminVerknuepfungAsync(int aktivitaetId)
  {
    _logger.LogTrace("{Method} ({aktivitaetId})", nameof(LooseTerminVerknuepfungAsync), aktivitaetId);

    // Attaches a key-only stub and marks just TerminId as modified, so the save clears that one
    // column without loading the activity.
    _ctx.Set<WflowAktivitaeten>().Attach(new WflowAktivitaeten
    {
      AktivitaetenId = aktivitaetId,
      TerminId = null,
    }).Property(a => a.TerminId).IsModified = true;

    await _ctx.SaveChangesAsync();
  }
}
