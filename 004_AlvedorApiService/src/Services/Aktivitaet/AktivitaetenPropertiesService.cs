/*
 * Applies a partial update to a workflow activity: only the properties the caller sent are
 * written, and dependent appointment data is updated as well. The main method checks rights and
 * normalizes the parameter, then loads a snapshot of the current values. It writes the sent values
 * through a key-only stub entity and records system info entries that compare the snapshot with
 * the new values. It then asks the appointment service to follow changes of art, subject, status,
 * time and owner. The snapshot is the only source of "before" values, so it must be loaded before
 * anything is saved.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using System.Linq;

namespace Alvedor.Api.Service.Services.Aktivitaet
{
    /// <summary>
    /// Each constructor dependency is kept in a readonly field; the class holds no other state
    /// between calls.
    /// </summary>
    public class AktivitaetenPropertiesService(
        IAlvedorContext ctx,
        ILogger<AktivitaetenPropertiesService> logger,
        IRechtService rechtService,
        IAktivitaetenRechtService aktivitaetenRechtService,
        IBenutzerContext benutzerContext,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IAktivitaetenService aktivitaetenService,
        IAktivitaetenArtService aktivitaetenArtService,
        IAktivitaetenPrioService aktivitaetenPrioService,
        IAktivitaetenInfoeintraegeService aktivitaetenInfoeintraegeService,
        ITerminAktivitaetService terminAktivitaetService) : IAktivitaetenPropertiesService
    {
        private readonly IAlvedorContext _ctx = ctx;
        private readonly ILogger<AktivitaetenPropertiesService> _logger = logger;
        private readonly IAktivitaetenInfoeintraegeService _aktivitaetenInfoeintraegeService = aktivitaetenInfoeintraegeService;
        private readonly ITerminAktivitaetService _terminAktivitaetService = terminAktivitaetService;
        private readonly IRechtService _rechtService = rechtService;
        private readonly IAktivitaetenRechtService _aktivitaetenRechtService = aktivitaetenRechtService;
        private readonly IBenutzerContext _benutzerContext = benutzerContext;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory = mapperConfigurationFactory;
        private readonly IAktivitaetenService _aktivitaetenService = aktivitaetenService;
        private readonly IAktivitaetenArtService _aktivitaetenArtService = aktivitaetenArtService;
        private readonly IAktivitaetenPrioService _aktivitaetenPrioService = aktivitaetenPrioService;

        /// <summary>
        /// Marker for "no appointment" in an activity's TerminId, treated like null when deciding
        /// whether an activity is an appointment activity.
        /// </summary>
        private const int KeineTerminId = -1;

        /// <summary>
        /// Order matters: global edit right, parameter normalization, snapshot load, art right,
        /// activity checks, save, detach, info entries, then appointment updates. Each later step
        /// reads the snapshot or the normalized parameter.
        /// </summary>
        public async Task SaveAktivitaetPropertiesAsync(int aktivitaetId, DtoAktivitaetParameter aktivitaetParameter)
        {
            _logger.LogTrace("{Method} ({aktivitaetId}, {@aktivitaetParameter})", nameof(SaveAktivitaetPropertiesAsync), aktivitaetId, aktivitaetParameter);

            await _rechtService.EnsureZugriffAsync(Recht.Workflow, RechtLevel.Edit);
            // Runs before the snapshot load, so owner ids are already uppercased and sentinel
            // values replaced when the parameter is mapped and compared later.
            await CheckParameter(aktivitaetParameter);

            // Projects only the fields needed as "before" values instead of tracking the entity.
            // For example, an appointment art with TerminId -1 gives IsTerminaktivitaet false, and
            // no appointment leaves TerminVon and TerminBis null.
            var aktivitaet = await _ctx.WflowAktivitaeten
                .Where(a => a.AktivitaetenId == aktivitaetId)
                .Select(a => new DtoAktivitaetProperties
                {
                    AktivitaetId = a.AktivitaetenId,
                    AktuellerEigentuemer = a.EigentuemerId,
                    VorherigerEigentuemer = a.VorherigerEigentuemer,
                    Vorgang = a.Vorgang,
                    VorgangsNr = a.VorgangsNr,
                    VorgangsNr2 = a.VorgangsNr2,
                    IsTerminaktivitaet = a.Art.TerminAktivitaet != ArtTerminAktivitaet.Nein && a.TerminId != null && a.TerminId != KeineTerminId,
                    TerminId = a.TerminId,
                    BisherigeArt = a.ArtId,
                    BisherigeAdresse = a.AdrNrGes,
                    BisherigerAnsprechpartner = a.AnsprechpartnerId,
                    BisherigePrioritaet = a.Prioritaet,
                    BisherigerStatus = a.Status,
                    Privat = a.Privat,
                    DatumZuErledigenBis = a.DatumZuErledigenBis,
                    AktiveRueckmeldungArt = a.AktiveRueckmeldungArt,
                    TerminVon = a.TerminId != null && a.Termin != null
                                    ? a.Termin.TerminVon
                                    : (DateTime?)null,
                    TerminBis = a.TerminId != null && a.Termin != null
                                    ? a.Termin.TerminBis
                                    : (DateTime?)null,
                    Betreff = a.Betreff
                })
                .FirstOrDefaultAsync();

            if (aktivitaet == null)
                throw new AlvedorDataException($"Die Aktivität mit der Id {aktivitaetId} konnte nicht gefunden werden.");

            // The right is checked against the activity's current art, not the art the caller may
            // be switching to.
            await _aktivitaetenRechtService.EnsureAktivitaetArtAsync(aktivitaet.BisherigeArt, RechtLevel.Edit);

            // May set the contact to -1 on the parameter, which must happen before mapping so that
            // value is written too.
            await CheckAktivitaetAsync(aktivitaetParameter, aktivitaet);

            // A stub holding only the key lets the update run without loading the row; every other
            // property starts at its default.
            var stub = new WflowAktivitaeten { AktivitaetenId = aktivitaetId };
            _ctx.Attach(stub);

            // The mapper configuration is built on each call and maps the parameter onto the
            // stub's matching properties.
            var mapper = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<DtoAktivitaetParameter, WflowAktivitaeten>();

                cfg.CreateValueMap<string>();
                cfg.CreateValueMap<int>();
                cfg.CreateValueMap<int?>();
                cfg.CreateValueMap<long>();
                cfg.CreateValueMap<long?>();
                cfg.CreateValueMap<bool>();
                cfg.CreateValueMap<bool?>();
                cfg.CreateValueMap<DateTime>();
                cfg.CreateValueMap<DateTime?>();
                cfg.CreateValueMap<AktivitaetVorgangsart>();
                cfg.CreateValueMap<AktivitaetStatus?>();
                cfg.CreateValueMap<AktiveRueckmeldungArt?>();
            }).CreateMapper();

            // Mapping fills the stub in place; which values reach the database is decided by the
            // modified flags below, not by this call.
            mapper.Map(aktivitaetParameter, stub);

            // Upper-cased so the comparison with the caller's property names ignores case. These
            // three names are left out of the activity update; the time values and the
            // keep-appointment flag go to the appointment service after the save.
            var specialProperties = new[] { "TerminVon".ToUpper(), "TerminBis".ToUpper(), "TerminErhalten".ToUpper() };

            // Setting IsModified for each sent property puts it in the update even when its value
            // equals the stub default, for example a contact cleared to null or Privat set to
            // false.
            foreach (var property in aktivitaetParameter.GetModifiedProperties())
            {
                if (!specialProperties.Contains(property.ToUpper()))
                    _ctx.Entry(stub).Property(property).IsModified = true;
            }

            // Both stay null unless the call delegates the activity; the info entries use them to
            // tell that case apart.
            AktiveRueckmeldungArt? bisherigeRueckmeldeArt = null;
            DateTime? bisherigesDatumZuErledigenBis = null;

            if (aktivitaetParameter.EigentuemerId != null)
            {
                // On delegation, the owner before this call becomes the previous owner.
                stub.VorherigerEigentuemer = aktivitaet.AktuellerEigentuemer;

                if (aktivitaetParameter.AktiveRueckmeldungArt != null)
                {
                    bisherigeRueckmeldeArt = aktivitaet.AktiveRueckmeldungArt;
                    // Uses the newly mapped value: a non-zero feedback art records the signed-in
                    // user, zero clears the user.
                    stub.AktiveRueckmeldungUser = stub.AktiveRueckmeldungArt != 0 ? _benutzerContext.Anmeldekuerzel : string.Empty;
                }
                if (aktivitaetParameter.DatumZuErledigenBis != null)
                {
                    // Wenn beim Delegieren das Feld DatumZuErledigenBis angegeben wurde
                    bisherigesDatumZuErledigenBis = aktivitaet.DatumZuErledigenBis;

                    // The user is recorded only when the new date has a value. A date sent as
                    // DateTime.MinValue was turned into null earlier, so it clears the user.
                    stub.UserZuErledigenBis = stub.DatumZuErledigenBis.HasValue ? _benutzerContext.Anmeldekuerzel : string.Empty;
                }
            }

            if (aktivitaetParameter.Status != null)
            {
                // Setting status to Erledigt records the signed-in user; any other status sent
                // clears it.
                stub.UserErledigt = aktivitaetParameter.Status.Value == AktivitaetStatus.Erledigt ? _benutzerContext.Anmeldekuerzel : string.Empty;
            }

            // Local server time and the signed-in user are written on every save, whatever
            // properties were sent.
            stub.DatumAenderung = DateTime.Now;
            stub.UserAenderung = _benutzerContext.Anmeldekuerzel;

            // This one save writes every activity column changed by this call.
            await _ctx.SaveChangesAsync();

            // Kein Update am Termin!
            ((DbContext)_ctx).ChangeTracker.Entries<WflowAktivitaeten>().First(a => a.Entity.AktivitaetenId == stub.AktivitaetenId).State = EntityState.Detached;

            // Runs after the save, so an exception from the info entry service leaves the activity
            // changes already stored.
            await AddSystemInfoEintraegeAsync(aktivitaetId, aktivitaetParameter, aktivitaet, stub, bisherigesDatumZuErledigenBis, bisherigeRueckmeldeArt);

            // Bei einer Terminaktivität werden die Termineigenschaften beim Update mitgegeben
            if (aktivitaetParameter.ArtId != null)
            {
                // When the caller leaves TerminErhalten out, the appointment is kept by default.
                bool terminErhalten = aktivitaetParameter.TerminErhalten?.Value ?? true;
                await _terminAktivitaetService.AktualisiereTerminArtAsync(aktivitaet, aktivitaetParameter.ArtId.Value, terminErhalten);
            }

            if (aktivitaetParameter.Betreff != null)
            {
                // When the art is not changed in the same call, the subject update falls back to
                // the art from the snapshot.
                await _terminAktivitaetService.AktualisiereTerminBetreffAsync(aktivitaet, aktivitaetParameter.ArtId?.Value ?? aktivitaet.BisherigeArt.Value, aktivitaetParameter.Betreff.Value);
            }

            if (aktivitaetParameter.Status != null)
            {
                await _terminAktivitaetService.AktualisiereTerminStatusAsync(aktivitaet, aktivitaetParameter.Status.Value);
            }

            if (aktivitaetParameter.TerminVon != null || aktivitaetParameter.TerminBis != null)
            {
                // Either bound may be sent alone; the missing one is passed as null.
                await _terminAktivitaetService.AktualisiereTerminZeitpunktAsync(aktivitaet, aktivitaetParameter.TerminVon?.Value, aktivitaetParameter.TerminBis?.Value);
            }

            if (aktivitaetParameter.EigentuemerId != null)
            {
                await _terminAktivitaetService.AktualisiereTerminEigentuemerAsync(aktivitaet, aktivitaetParameter.EigentuemerId.Value);
            }
        }

        /// <summary>
        /// Adjusts the parameter and checks ownership rules against the snapshot. Example: the
        /// address changes from 100 to 200 and no contact is sent, so the contact becomes -1 and is
        /// written with the update.
        /// </summary>
        private async Task CheckAktivitaetAsync(DtoAktivitaetParameter aktivitaetParameter, DtoAktivitaetProperties aktivitaet)
        {
            if (aktivitaetParameter.AdrNrGes != null && aktivitaetParameter.AdrNrGes.Value != aktivitaet.BisherigeAdresse && aktivitaetParameter.AnsprechpartnerId == null)
            {
                // Wenn die Adresse geändert wird, aber keine Ansprechpersonsproperty angegeben ist, wird der Wert auf -1 gesetzt
                aktivitaetParameter.AnsprechpartnerId = new DtoValue<long> { Value = -1 };
            }

            // Runs for every call on a private activity, whatever properties are being changed.
            EnsurePrivat(aktivitaet.AktuellerEigentuemer, aktivitaet.Privat);

            await _aktivitaetenRechtService.EnsureAktivitaetenNichtEigeneSchreibenAsync(aktivitaet.AktuellerEigentuemer);

            if (aktivitaetParameter.EigentuemerId != null)
            {
                // The delegation right is checked against the snapshot's previous owner.
                await _aktivitaetenRechtService.EnsureAktivitaetenWegDelegierenAsync(aktivitaet.VorherigerEigentuemer);
            }
        }

        /// <summary>
        /// Normalizes wrappers that were sent; a null wrapper means the property is not changed and
        /// is left alone.
        /// </summary>
        private async Task CheckParameter(DtoAktivitaetParameter aktivitaetParameter)
        {
            if (aktivitaetParameter.EigentuemerId != null)
            {
                // Uppercases the new owner id so later comparisons with stored ids match; a null
                // or empty id becomes an empty string.
                aktivitaetParameter.EigentuemerId.Value = string.IsNullOrEmpty(aktivitaetParameter.EigentuemerId.Value)
                    ? string.Empty : aktivitaetParameter.EigentuemerId.Value.ToUpper();
            }

            // DateTime.MinValue sent as the due date is treated as a request to clear it.
            if (aktivitaetParameter.DatumZuErledigenBis != null && aktivitaetParameter.DatumZuErledigenBis.Value == DateTime.MinValue)
            {
                aktivitaetParameter.DatumZuErledigenBis.Value = null;
            }

            // A sent Privat wrapper with a null value is stored as false, not null.
            if (aktivitaetParameter.Privat != null && aktivitaetParameter.Privat.Value == null)
            {
                aktivitaetParameter.Privat.Value = false;
            }

            // Art and priority wrappers are passed as they are, null included, to the services
            // that check them.
            EnsureStatus(aktivitaetParameter.Status);
            await _aktivitaetenArtService.EnsureArtAsync(aktivitaetParameter.ArtId, ignoreTerminAktivitaet: false);
            await _aktivitaetenPrioService.EnsurePrioritaetAsync(aktivitaetParameter.PrioritaetId);
        }

        /// <summary>
        /// A null wrapper means the status was not sent, so no check is done; otherwise the
        /// activity service checks the value.
        /// </summary>
        private void EnsureStatus(DtoValue<AktivitaetStatus?> status)
        {
            _logger.LogTrace("{Method} ({status})", nameof(EnsureStatus), status);

            if (status == null)
                return;

            _aktivitaetenService.EnsureStatus(status.Value);
        }

        /// <summary>
        /// Returns without a check when the owner or the private flag is unknown. Example: owner
        /// "ABC", signed-in user "XYZ", private true throws; private false passes.
        /// </summary>
        private void EnsurePrivat(string? eigentuemerId, bool? isPrivat)
        {
            _logger.LogTrace("{EnsurePrivat} ({aktuellerEigentuemer}, {isPrivat})", nameof(EnsureTerminaktivitaet), eigentuemerId, isPrivat);

            if (eigentuemerId == null || isPrivat == null)
                return;

            if (isPrivat.Value && eigentuemerId != _benutzerContext.Anmeldekuerzel)
            {
                throw new AlvedorInvalidOperationException("Private Aktivitäten können nur durch den Eigentümer delegiert werden.");
            }
        }

        /// <summary>
        /// Rejects an art change or an owner change whenever the activity is an appointment
        /// activity; each check throws on its own.
        /// </summary>
        private void EnsureTerminaktivitaet(DtoValue<int> artId, DtoValue<string> eigentuemerId, bool isTerminaktivitaet)
        {
            _logger.LogTrace("{EnsureParamTerminaktivitaet} ({artId}, {eigentuemerId}, {IsTerminaktivitaet})", nameof(EnsureTerminaktivitaet), artId, eigentuemerId, isTerminaktivitaet);

            if (artId != null & isTerminaktivitaet)
                throw new AlvedorInvalidOperationException("Terminaktivitäten können nicht in der Art geändert werden.");

            if (eigentuemerId != null & isTerminaktivitaet)
                throw new AlvedorInvalidOperationException("Terminaktivitäten können nicht delegiert werden.");
        }

        /// <summary>
        /// Writes one system info entry for each sent property, comparing snapshot values with the
        /// new ones. Entries are written even when old and new values are equal.
        /// </summary>
        private async Task AddSystemInfoEintraegeAsync(int aktivitaetId, DtoAktivitaetParameter aktivitaetParameter, DtoAktivitaetProperties aktivitaet, WflowAktivitaeten stub, DateTime? bisherigesDatumZuErledigenBis, AktiveRueckmeldungArt? bisherigeRueckmeldeArt)
        {
            if (aktivitaetParameter.ArtId != null)
            {
                await _aktivitaetenInfoeintraegeService.AddSystemInfoEintragArtAsync(aktivitaetId, aktivitaet.BisherigeArt, aktivitaetParameter.ArtId.Value);
            }

            if (aktivitaetParameter.AdrNrGes?.Value != null)
            {
                await _aktivitaetenInfoeintraegeService.AddSystemInfoEintragAdresseAsync(aktivitaetId, aktivitaet.BisherigeAdresse, aktivitaetParameter.AdrNrGes.Value);
            }

            // A snapshot without a contact is reported as -1, the same value used for a contact
            // cleared on an address change.
            if (aktivitaetParameter.AnsprechpartnerId?.Value != null)
            {
                var bisherigePropertyId = aktivitaet.BisherigerAnsprechpartner ?? -1;
                await _aktivitaetenInfoeintraegeService.AddSystemInfoEintragAnsprechpartnerAsync(aktivitaetId, bisherigePropertyId, aktivitaetParameter.AnsprechpartnerId.Value);
            }

            if (aktivitaetParameter.PrioritaetId != null)
            {
                await _aktivitaetenInfoeintraegeService.AddSystemInfoEintragPrioAsync(aktivitaetId, aktivitaet.BisherigePrioritaet, aktivitaetParameter.PrioritaetId.Value);
            }

            if (aktivitaetParameter.EigentuemerId != null)
            {
                // Uses the owner as mapped onto the stub, which is the uppercased id from the
                // parameter.
                await _aktivitaetenInfoeintraegeService.AddSystemInfoEintragEigentuemerAsync(aktivitaetId, stub.EigentuemerId);
                // Only when delegating: a date entry is written if either the old or the new due
                // date is set. A delegation that also sends a date gets another date entry from
                // the unconditional block below.
                if (bisherigesDatumZuErledigenBis != null || stub.DatumZuErledigenBis != null)
                {
                    //Wenn beim Delegieren das Feld DatumZuErledigenBis angegeben wurde
                    await _aktivitaetenInfoeintraegeService.AddSystemInfoEintragDatumZuErledigenBisAsync(aktivitaetId, bisherigesDatumZuErledigenBis, stub.DatumZuErledigenBis);
                }

                // A feedback entry is written only when both the old and the new feedback art are
                // non-zero. Setting a feedback art where there was none, or clearing one, writes
                // no entry.
                if (stub.AktiveRueckmeldungArt != 0 && bisherigeRueckmeldeArt != null && bisherigeRueckmeldeArt != 0)
                {
                    await _aktivitaetenInfoeintraegeService.AddSystemInfoEintragRueckmeldungAsync(aktivitaetId, bisherigeRueckmeldeArt ?? 0, stub.AktiveRueckmeldungArt ?? 0);
                }
            }

            // Privat is never null here when it was sent, because a null value was replaced with
            // false during parameter normalization.
            if (aktivitaetParameter.Privat?.Value != null)
            {
                await _aktivitaetenInfoeintraegeService.AddSystemInfoEintragPrivatAsync(aktivitaetId, aktivitaetParameter.Privat.Value.Value);
            }

            // The old and new procedure are compared as a triple of procedure and both numbers;
            // numbers not sent count as null in the new triple.
            if (aktivitaetParameter.Vorgang?.Value != null)
            {
                await _aktivitaetenInfoeintraegeService.AddSystemInfoEintragVorgangAsync(aktivitaetId,
                    new DtoVorgang
                    {
                        Vorgang = aktivitaet.Vorgang,
                        VorgangNummer = aktivitaet.VorgangsNr,
                        VorgangNummer2 = aktivitaet.VorgangsNr2
                    },
                    new DtoVorgang
                    {
                        Vorgang = aktivitaetParameter.Vorgang.Value,
                        VorgangNummer = aktivitaetParameter.VorgangsNr?.Value,
                        VorgangNummer2 = aktivitaetParameter.VorgangsNr2?.Value
                    });
            }

            //Immer einen Eintrag erstellen, auch wenn sich der Termin nicht geändert hat
            if (aktivitaetParameter.DatumZuErledigenBis != null)
            {
                // Compares the snapshot's date with the sent value, which is null when the caller
                // sent DateTime.MinValue.
                await _aktivitaetenInfoeintraegeService.AddSystemInfoEintragDatumZuErledigenBisAsync(aktivitaetId, aktivitaet.DatumZuErledigenBis, aktivitaetParameter.DatumZuErledigenBis.Value);
            }

            // An entry is written only when the status changes to Erledigt; setting Erledigt again
            // on a finished activity writes none.
            if (aktivitaetParameter.Status?.Value == AktivitaetStatus.Erledigt && aktivitaet.BisherigerStatus != AktivitaetStatus.Erledigt)
            {
                await _aktivitaetenInfoeintraegeService.AddSystemInfoEintragErledigtAsync(aktivitaetId);
            }
        }
    }
}
