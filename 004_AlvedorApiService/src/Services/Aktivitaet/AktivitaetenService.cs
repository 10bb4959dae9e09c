/*
 * Handles activities (Aktivitäten) in the Alvedor context: it creates them with fixed defaults,
 * maintains their additional addresses, informed users and "helpful" marks, reopens finished ones,
 * and creates an appointment together with its linked activity. Most write methods first check
 * general write access through the rights service, then activity-type or ownership rights, then
 * change entities, and many finish by stamping change date and user through SaveGeaendertAsync.
 * AddAktivitaetAsync and SaveInformierteBenutzerAsync can open their own transaction or join the
 * caller's. SaveTerminAktivitaetAsync opens one and calls both with createInternalTransaction
 * false so all of their writes commit or roll back together. Informed users are kept in step with
 * appointment participants through the appointment-activity service.
 */
using AutoMapper.QueryableExtensions;
using Dapper;
using LinqKit;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Aktivitaet;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Enums.Aktivitaeten;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Services.Aktivitaet
{
    /// <summary>
    /// Service behind IAktivitaetenService; every public operation logs its call at trace level and
    /// works on the shared context, so SaveChangesAsync in one step also flushes anything an
    /// earlier step left pending.
    /// </summary>
    internal class AktivitaetenService : IAktivitaetenService
    {
        /// <summary>
        /// Shared data context; the stub-attach updates below depend on its change tracking, and
        /// OpenSerializableTransaction comes from it as well.
        /// </summary>
        private readonly IAlvedorContext _ctx;
        private readonly ILogger<AktivitaetenService> _logger;
        /// <summary>
        /// Supplies Anmeldekuerzel, the login short name, written as creator, changer and owner and
        /// compared against target users to decide which rights checks apply.
        /// </summary>
        private readonly IBenutzerContext _benutzerContext;
        private readonly IAktivitaetenRechtService _aktivitaetenRechtService;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        private readonly IAktivitaetenArtService _aktivitaetenArtService;
        private readonly IAktivitaetenPrioService _aktivitaetenPrioService;
        private readonly IRechtService _rechtService;
        /// <summary>
        /// Creates appointments for new activities and adds or removes appointment participants
        /// whenever informed users change.
        /// </summary>
        private readonly ITerminAktivitaetService _terminAktivitaetService;
        private readonly IPersonalHelper _personalHelper;
        private readonly IElasticSearchPushService _elasticSearchPushService;

        /// <summary>
        /// The constants below are written into every new activity by AddAktivitaetAsync;
        /// DefaultPrioritaet is replaced when the input is a DtoAktivitaet, and the others always
        /// apply.
        /// </summary>
        private const int DefaultPrioritaet = 5;

        private const int DefaultAbteilungsNrId = 0;

        /// <summary>
        /// -1 is the value stored to mean "no selection" in the SelektId column, just as
        /// KeineCheckListeId does for CheckListe.
        /// </summary>
        private const int KeineSelektId = -1;

        private const int KeineCheckListeId = -1;

        private const int DefaultProjektAmpelAnzahlTage = 0;

        private const int DefaultProjektAmpelSortierung = 0;

        /// <summary>
        /// Unlike the -1 markers above, "no archive" is stored as 0.
        /// </summary>
        private const int KeineArchivId = 0;

        private const ErfassungsArt DefaultErfassungsArt = ErfassungsArt.Manuell;

        public AktivitaetenService(IAlvedorContext ctx, ILogger<AktivitaetenService> logger,
            IBenutzerContext benutzerContext, IAktivitaetenRechtService aktivitaetenRechtService,
            IMapperConfigurationFactory mapperConfigurationFactory, IAktivitaetenArtService aktivitaetenArtService,
            IAktivitaetenPrioService aktivitaetenPrioService, IRechtService rechtService, ITerminAktivitaetService terminAktivitaetService,
            IPersonalHelper personalHelper, IElasticSearchPushService elasticSearchPushService)
        {
            _ctx = ctx;
            _logger = logger;
            _benutzerContext = benutzerContext;
            _aktivitaetenRechtService = aktivitaetenRechtService;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _aktivitaetenArtService = aktivitaetenArtService;
            _aktivitaetenPrioService = aktivitaetenPrioService;
            _rechtService = rechtService;
            _terminAktivitaetService = terminAktivitaetService;
            _personalHelper = personalHelper;
            _elasticSearchPushService = elasticSearchPushService;
        }

        /// <summary>
        /// Returns each distinct non-empty ProjektAmpelKennzeichen across all activities as an
        /// option item with a null second value; null and empty markers are filtered out in the
        /// query.
        /// </summary>
        public async Task<IEnumerable<IOptionItem<string>>> LoadKennzeichenAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadKennzeichenAsync));

            return await _ctx.WflowAktivitaeten.Where(a => !string.IsNullOrEmpty(a.ProjektAmpelKennzeichen))
                .OrderBy(a => a.ProjektAmpelKennzeichen)
                .Select(a => new DtoOptionItem<string>(a.ProjektAmpelKennzeichen, null))
                .Distinct().ToListAsync();
        }

        /// <summary>
        /// Rejects null or empty address keys before an additional address is created; a
        /// whitespace-only key passes this check.
        /// </summary>
        private void EnsureAdresse(string? adrNrGes)
        {
            _logger.LogTrace("{Method} ({adrNrGes})", nameof(EnsureAdresse), adrNrGes);

            if (string.IsNullOrEmpty(adrNrGes))
            {
                throw new AlvedorArgumentException("Adressen können nicht ohne Adresskürzel angelegt werden.");
            }
        }

        /// <summary>
        /// Two checks in order: null is rejected first, then any value outside the enum's defined
        /// members, such as an integer cast to AktivitaetStatus that matches no member.
        /// </summary>
        public void EnsureStatus(AktivitaetStatus? status)
        {
            _logger.LogTrace("{Method} ({status})", nameof(EnsureStatus), status);

            if (status == null)
            {
                throw new AlvedorArgumentException("Status darf nicht null sein.");
            }

            if (!Enum.IsDefined(typeof(AktivitaetStatus), status))
            {
                throw new AlvedorArgumentException($"Status \"{status}\" nicht definiert.");
            }
        }

        /// <summary>
        /// Updates the properties of one informed-user row inside a transaction: it checks rights,
        /// loads user and activity, overwrites the row through a key-only stub, optionally adjusts
        /// appointment participants and stamps the activity as changed. If any step throws, the
        /// finally block disposes the uncommitted transaction, which rolls all of these writes
        /// back.
        /// </summary>
        public async Task SaveInformierteBenutzerPropertiesAsync(int aktivitaetId, DtoUserInformiertParam userInformiertParam)
        {
            _logger.LogTrace("{Method} ({aktivitaetId}, {aktivitaetParameter})", nameof(SaveInformierteBenutzerPropertiesAsync), aktivitaetId,
                userInformiertParam);

            await _rechtService.EnsureZugriffAsync(Alvedor.Api.Shared.Dto.Recht.Recht.Aktivitaeten, RechtLevel.Schreiben);

            var transaction = _ctx.OpenSerializableTransaction();

            try
            {
                var userId = userInformiertParam.UserId?.Value;


                // The DTO carries wrapped values read through .Value, so the mapper needs one
                // value map per wrapped type it contains (string, int, bool?, DateTime?, UserArt?)
                // besides the DTO-to-entity map.
                var mapper = _mapperConfigurationFactory.Create(cfg =>
                {
                    cfg.CreateMap<DtoUserInformiertParam, WflowUsers>();
                    DtoValueExtensions.CreateValueMap<string>(cfg);
                    DtoValueExtensions.CreateValueMap<int>(cfg);
                    DtoValueExtensions.CreateValueMap<bool?>(cfg);
                    DtoValueExtensions.CreateValueMap<DateTime?>(cfg);
                    DtoValueExtensions.CreateValueMap<UserArt?>(cfg);
                });

                //// Rechte prüfen
                var user = await _ctx.WflowUsers
                                    .Where(u => u.UserId == userId)
                                    .Select(u => new { u.UserId, u.Art })
                                    .FirstOrDefaultAsync() ??
                           throw new AlvedorDataException($"Der User mit der Id {userId} konnte nicht gefunden werden.");

                // Loads only the owner, the linked appointment and the type's appointment kind; a
                // missing activity throws before any write happens.
                var result = await _ctx.WflowAktivitaeten.Include(w => w.Art)
                    .Where(a => a.AktivitaetenId == aktivitaetId)
                    .Select(a => new { AktuellerEigentuemer = a.EigentuemerId, a.TerminId, TerminAktivitaet = a.Art!.TerminAktivitaet })
                    .FirstOrDefaultAsync() ??
                    throw new AlvedorDataException($"Die Aktivität mit der Id {aktivitaetId} konnte nicht gefunden werden.");

                // Someone changing their own entry needs no further check; for any other
                // BenutzerId, the right to write activities owned by someone else is checked
                // against the current owner.
                if (userInformiertParam.BenutzerId!.Value != _benutzerContext.Anmeldekuerzel)
                {
                    await _aktivitaetenRechtService.EnsureAktivitaetenNichtEigeneSchreibenAsync(result.AktuellerEigentuemer);
                }

                // The key-only stub carries the activity and the looked-up user id plus the stored
                // Art. Attach marks it unchanged, so the mapping below turns only the properties
                // it alters into an update of the existing row instead of an insert.
                var wflowUsers = new WflowUsers
                {
                    AktivitaetenId = aktivitaetId,
                    UserId = user.UserId,
                    Art = user.Art
                };

                _ctx.Attach(wflowUsers);

                mapper.CreateMapper().Map(userInformiertParam, wflowUsers);

                await _ctx.SaveChangesAsync();

                // Appointment participants are only touched when the caller sent TerminAnlegen; a
                // wrapper holding null is passed on as false. Art defaults to Informiert when the
                // caller sent none.
                if (userInformiertParam.TerminAnlegen is not null)
                {
                    var informierteUsers = new List<WflowUsers>
                    {
                        new()
                        {
                            BenutzerId = userInformiertParam.BenutzerId!.Value,
                            Art = userInformiertParam.Art != null ? userInformiertParam.Art.Value : UserArt.Informiert
                        }
                    };

                    await _terminAktivitaetService.AktualisiereTerminTeilnehmerAsync(result.TerminId, result.TerminAktivitaet, userInformiertParam.TerminAnlegen.Value ?? false, informierteUsers);
                }

                // Stamps the change date and user on the activity; this runs inside the same
                // transaction, so it is rolled back together with the row update if the commit is
                // never reached.
                await SaveGeaendertAsync(aktivitaetId);

                transaction.Commit();
            }
            finally
            {
                transaction?.Dispose();
            }
        }

        /// <summary>
        /// Adds an additional address to an activity and returns the new AdressId. It checks write
        /// access, a non-empty address key and type rights, then inserts, saves and stamps the
        /// activity as changed.
        /// </summary>
        public async Task<int> AddZusatzadresseAsync(int aktivitaetId, string? adrNrGes, string? bemerkung)
        {
            _logger.LogTrace("{Method} ({aktivitaetId}, {adrNrGes}, {bemerkung})", nameof(AddZusatzadresseAsync), aktivitaetId, adrNrGes,
                bemerkung);

            await _rechtService.EnsureZugriffAsync(Alvedor.Api.Shared.Dto.Recht.Recht.Aktivitaeten, RechtLevel.Schreiben);

            EnsureAdresse(adrNrGes);

            // When the activity doesn't exist, or has no type, artId is null and -1 is passed to
            // the type check instead.
            var artId = await (_ctx.WflowAktivitaeten.Where(a => a.AktivitaetenId == aktivitaetId)
                .Select(a => a.ArtId)).FirstOrDefaultAsync();

            await _aktivitaetenRechtService.EnsureAktivitaetArtAsync(artId ?? -1, RechtLevel.Schreiben);

            var newZusatzadresse = new WflowAdressen
            {
                AktivitaetenId = aktivitaetId,
                AdrNrGes = adrNrGes,
                Bemerkung = bemerkung
            };

            _ctx.WflowAdressen.Add(newZusatzadresse);

            await _ctx.SaveChangesAsync();

            await SaveGeaendertAsync(aktivitaetId);

            // AdressId is read after SaveChangesAsync so that a key generated by the store is
            // already set on the entity.
            return newZusatzadresse.AdressId;
        }

        /// <summary>
        /// Changes only the remark of an existing additional address; an unknown adressId throws
        /// before anything is written.
        /// </summary>
        public async Task SaveZusatzadresseAsync(int adressId, string? bemerkung)
        {
            _logger.LogTrace("{Method} ({adressId}, {bemerkung})", nameof(SaveZusatzadresseAsync), adressId, bemerkung);

            await _rechtService.EnsureZugriffAsync(Alvedor.Api.Shared.Dto.Recht.Recht.Aktivitaeten, RechtLevel.Schreiben);

            // Rechte prüfen
            var result = await _ctx.WflowAdressen
                                .Where(a => a.AdressId == adressId)
                                .Select(a => new { a.AktivitaetenId, ArtId = a.Aktivitaet!.ArtId })
                                .FirstOrDefaultAsync() ??
                         throw new AlvedorDataException($"Die angegebene Zusatzadresse mit der Id {adressId} konnte nicht gefunden werden.");

            // The type-right check uses the type of the activity that owns the address; -1 stands
            // in when that activity has no type.
            await _aktivitaetenRechtService.EnsureAktivitaetArtAsync(result.ArtId ?? -1, RechtLevel.Schreiben);

            // Attaching a key-only stub and then setting Bemerkung marks just that column as
            // modified, so the update leaves the other address columns untouched.
            var wflowAdressen = new WflowAdressen { AdressId = adressId };

            _ctx.Attach(wflowAdressen);

            wflowAdressen.Bemerkung = bemerkung;

            await _ctx.SaveChangesAsync();

            // An address not linked to any activity is saved without stamping a change date.
            if (result.AktivitaetenId is not null)
            {
                await SaveGeaendertAsync(result.AktivitaetenId.Value);
            }
        }

        /// <summary>
        /// Deletes an additional address. Unlike SaveZusatzadresseAsync, a missing address doesn't
        /// throw here; the lookup result only decides which type id the delete-right check
        /// receives.
        /// </summary>
        public async Task DeleteZusatzadresseAsync(int adressId)
        {
            _logger.LogTrace("{Method} ({adressId})", nameof(DeleteZusatzadresseAsync), adressId);

            await _rechtService.EnsureZugriffAsync(Alvedor.Api.Shared.Dto.Recht.Recht.Aktivitaeten, RechtLevel.Schreiben);

            // Rechte prüfen
            var result = await _ctx.WflowAdressen
                                         .Where(a => a.AdressId == adressId)
                                         .Select(a => new { a.AktivitaetenId, ArtId = a.Aktivitaet!.ArtId })
                                         .FirstOrDefaultAsync();

            // Three cases are passed to the type check: null when the address was not found, -1
            // when its activity has no type, otherwise the activity's ArtId.
            await _aktivitaetenRechtService.EnsureAktivitaetArtAsync(result is null ? null : result.ArtId ?? -1, RechtLevel.Loeschen);

            await _ctx.DeleteAsync(new WflowAdressen { AdressId = adressId });

            // The change stamp is only written when the address was found and belonged to an
            // activity.
            if (result?.AktivitaetenId is not null)
            {
                await SaveGeaendertAsync(result.AktivitaetenId.Value);
            }
        }

        /// <summary>
        /// Creates an activity from a DTO and returns its new id. It validates rights, type and
        /// status, fills the entity from the DTO plus fixed defaults, inserts it, creates a
        /// matching appointment for appointment-bound types when no terminId was given, commits an
        /// internal transaction if it opened one, and finally pushes the entity to Elasticsearch.
        /// </summary>
        public async Task<int> AddAktivitaetAsync(DtoAktivitaetBase aktivitaet, int? terminId = default, bool createInternalTransaction = true)
        {
            _logger.LogTrace("{Method} ({aktivitaet})", nameof(AddAktivitaetAsync), aktivitaet.Betreff);

            await _rechtService.EnsureZugriffAsync(Alvedor.Api.Shared.Dto.Recht.Recht.Aktivitaeten, RechtLevel.Schreiben);
            await _aktivitaetenRechtService.EnsureAktivitaetArtAsync(aktivitaet.ArtId, RechtLevel.Schreiben);

            // A full DtoAktivitaet or an explicit terminId counts as an appointment activity for
            // the type check; a plain DtoAktivitaetBase without terminId does not.
            var isTerminAktivitaet = aktivitaet is DtoAktivitaet || terminId is not null;
            await _aktivitaetenArtService.EnsureArtAsync(aktivitaet.ArtId ?? -1, isTerminAktivitaet);

            EnsureStatus(aktivitaet.Status);

            // The entity subclass is chosen from Vorgang before any property is set: an Aufgabe
            // yields WflowAktivitaetenProjekt.
            var newAktivitaet = GetAktivitaetenEntitybyVorgang(aktivitaet);

            newAktivitaet.Vorgang = aktivitaet.Vorgang ?? AktivitaetVorgangsart.Unbekannt;
            newAktivitaet.VorgangsNr = aktivitaet.VorgangsNr;
            newAktivitaet.VorgangsNr2 = aktivitaet.VorgangsNr2;
            newAktivitaet.AdrNrGes = aktivitaet.AdrNrGes;
            // A missing contact person is stored as -1, and a missing Vorgang as Unbekannt in the
            // line above.
            newAktivitaet.AnsprechpartnerId = aktivitaet.AnsprechpartnerId ?? -1;
            newAktivitaet.ArtId = aktivitaet.ArtId;
            newAktivitaet.Betreff = aktivitaet.Betreff;
            newAktivitaet.DatumWiedervorlage = aktivitaet.DatumWiedervorlage;
            // The owner key is stored upper-cased, so "abc" is saved as "ABC".
            newAktivitaet.EigentuemerId = aktivitaet.EigentuemerId.ToUpper();
            newAktivitaet.Status = aktivitaet.Status;
            newAktivitaet.UserErfasst = _benutzerContext.Anmeldekuerzel;
            newAktivitaet.DatumErfasst = DateTime.Now;
            newAktivitaet.PrioritaetId = DefaultPrioritaet;
            newAktivitaet.TerminId = terminId;
            newAktivitaet.AbteilungsNr = DefaultAbteilungsNrId;
            newAktivitaet.SelektId = KeineSelektId;
            newAktivitaet.DatumZuErledigenBis = aktivitaet.DatumZuErledigenBis;
            newAktivitaet.CheckListe = KeineCheckListeId;
            newAktivitaet.ProjektAmpelAnzahlTage = DefaultProjektAmpelAnzahlTage;
            newAktivitaet.ProjektAmpelSortierung = DefaultProjektAmpelSortierung;
            newAktivitaet.ArchivId = KeineArchivId;
            newAktivitaet.ErfassungsArt = DefaultErfassungsArt;
            newAktivitaet.Privat = false;
            newAktivitaet.Anlagenart = aktivitaet.Anlagenart;

            // Only the extended DTO carries a priority, the private flag and user fields; for a
            // plain DtoAktivitaetBase the defaults set above remain.
            var aktivitaetErweitert = aktivitaet as DtoAktivitaet;

            if (aktivitaetErweitert is not null)
            {
                await _aktivitaetenPrioService.EnsurePrioritaetAsync(aktivitaetErweitert.PrioritaetId);

                newAktivitaet.PrioritaetId = aktivitaetErweitert.PrioritaetId;
                newAktivitaet.Privat = aktivitaetErweitert.Privat ?? false;
                // Text user fields 1 to 10 store null for null, empty or whitespace input, so "  "
                // becomes null; the flag fields 11 to 20 store false when null.
                newAktivitaet.Benutzerfeld1 = string.IsNullOrWhiteSpace(aktivitaetErweitert.Benutzerfeld1) ? null : aktivitaetErweitert.Benutzerfeld1;
                newAktivitaet.Benutzerfeld2 = string.IsNullOrWhiteSpace(aktivitaetErweitert.Benutzerfeld2) ? null : aktivitaetErweitert.Benutzerfeld2;
                newAktivitaet.Benutzerfeld3 = string.IsNullOrWhiteSpace(aktivitaetErweitert.Benutzerfeld3) ? null : aktivitaetErweitert.Benutzerfeld3;
                newAktivitaet.Benutzerfeld4 = string.IsNullOrWhiteSpace(aktivitaetErweitert.Benutzerfeld4) ? null : aktivitaetErweitert.Benutzerfeld4;
                newAktivitaet.Benutzerfeld5 = string.IsNullOrWhiteSpace(aktivitaetErweitert.Benutzerfeld5) ? null : aktivitaetErweitert.Benutzerfeld5;
                newAktivitaet.Benutzerfeld6 = string.IsNullOrWhiteSpace(aktivitaetErweitert.Benutzerfeld6) ? null : aktivitaetErweitert.Benutzerfeld6;
                newAktivitaet.Benutzerfeld7 = string.IsNullOrWhiteSpace(aktivitaetErweitert.Benutzerfeld7) ? null : aktivitaetErweitert.Benutzerfeld7;
                newAktivitaet.Benutzerfeld8 = string.IsNullOrWhiteSpace(aktivitaetErweitert.Benutzerfeld8) ? null : aktivitaetErweitert.Benutzerfeld8;
                newAktivitaet.Benutzerfeld9 = string.IsNullOrWhiteSpace(aktivitaetErweitert.Benutzerfeld9) ? null : aktivitaetErweitert.Benutzerfeld9;
                newAktivitaet.Benutzerfeld10 = string.IsNullOrWhiteSpace(aktivitaetErweitert.Benutzerfeld10) ? null : aktivitaetErweitert.Benutzerfeld10;
                newAktivitaet.Benutzerfeld11 = aktivitaetErweitert.Benutzerfeld11 ?? false;
                newAktivitaet.Benutzerfeld12 = aktivitaetErweitert.Benutzerfeld12 ?? false;
                newAktivitaet.Benutzerfeld13 = aktivitaetErweitert.Benutzerfeld13 ?? false;
                newAktivitaet.Benutzerfeld14 = aktivitaetErweitert.Benutzerfeld14 ?? false;
                newAktivitaet.Benutzerfeld15 = aktivitaetErweitert.Benutzerfeld15 ?? false;
                newAktivitaet.Benutzerfeld16 = aktivitaetErweitert.Benutzerfeld16 ?? false;
                newAktivitaet.Benutzerfeld17 = aktivitaetErweitert.Benutzerfeld17 ?? false;
                newAktivitaet.Benutzerfeld18 = aktivitaetErweitert.Benutzerfeld18 ?? false;
                newAktivitaet.Benutzerfeld19 = aktivitaetErweitert.Benutzerfeld19 ?? false;
                newAktivitaet.Benutzerfeld20 = aktivitaetErweitert.Benutzerfeld20 ?? false;
            }

            // The transaction is opened only after all validation, so a rejected request never
            // opens one; with createInternalTransaction false the caller's ambient transaction is
            // expected to cover these writes.
            CommittableTransaction? transaction = null;

            if (createInternalTransaction)
            {
                transaction = _ctx.OpenSerializableTransaction();
            }

            _ctx.WflowAktivitaeten.Add(newAktivitaet);

            await _ctx.SaveChangesAsync();

            // The type is reloaded after the insert; a null ArtId is looked up as 0.
            var artInfo = await _aktivitaetenArtService.LoadArtAsync(newAktivitaet.ArtId ?? 0);

            // A new appointment is created only when no terminId was supplied and the type is
            // TaetigkeitImTermin or TelefonatImTermin. Times come from the DtoAktivitaet's Termin
            // when present, otherwise both stay null.
            if (artInfo is not null && !terminId.HasValue &&
                (artInfo.TerminAktivitaet == ArtTerminAktivitaet.TaetigkeitImTermin || artInfo.TerminAktivitaet == ArtTerminAktivitaet.TelefonatImTermin))
            {
                DateTime? terminVon = null;
                DateTime? terminBis = null;

                if (aktivitaet is DtoAktivitaet dtoAktivitaet)
                {
                    terminVon = dtoAktivitaet.Termin?.TerminVon;
                    terminBis = dtoAktivitaet.Termin?.TerminBis;
                }

                await _terminAktivitaetService.CreateNeuenTerminAsync(newAktivitaet.AktivitaetenId, artInfo.TerminAktivitaet!.Value,
                    terminVon, terminBis);
            }

            // Commit happens after both the insert and the appointment creation, so with an
            // internal transaction both become visible together.
            transaction?.Commit();
            transaction?.Dispose();

            // The search push comes after the commit, so an entity that is later rolled back is
            // never pushed.
            await _elasticSearchPushService.TryPushAktivitaetToElasticsearch(newAktivitaet);

            return newAktivitaet.AktivitaetenId;
        }

        /// <summary>
        /// Builds a new dictionary on each call, pairing each responsibility filter value with its
        /// German display text.
        /// </summary>
        public IDictionary<Zustaendigkeit, string> GetZustaendigkeitLookup()
        {
            var dict = new Dictionary<Zustaendigkeit, string>
            {
                { Zustaendigkeit.Alle, "Alle" },
                { Zustaendigkeit.ZurInfo, "Zur Info" },
                { Zustaendigkeit.ZurInfoUndZustaendig, "Zur Info und zuständig" },
                { Zustaendigkeit.Zustaendig, "Zuständig" },
            };

            return dict;
        }

        /// <summary>
        /// Replaces the informed users of an activity with the given set and returns the stored
        /// rows. Users not yet present are added and absent ones removed; users already present
        /// stay untouched, so a changed Art for them is not applied. Example: stored {A, B} and
        /// input {B, C} adds C, removes A, keeps B. An empty array removes everyone.
        /// </summary>
        public async Task<IEnumerable<DtoUserInformiert>> SaveInformierteBenutzerAsync(int aktivitaetId, DtoUser[] users, bool createInternalTransaction = true, bool ignoreAktivitaetenGeandertDatum = false)
        {
            _logger.LogTrace("{Method} ({aktivitaetId}, {users}, {createInternalTransaction}, {ignoreAktivitaetenGeandertDatum})",
                nameof(SaveInformierteBenutzerAsync), aktivitaetId, users, createInternalTransaction, ignoreAktivitaetenGeandertDatum);

            await _rechtService.EnsureZugriffAsync(Alvedor.Api.Shared.Dto.Recht.Recht.Aktivitaeten, RechtLevel.Schreiben);

            // FirstAsync throws when the activity doesn't exist, before any transaction is opened.
            var aktivitaetInfo = await _ctx.WflowAktivitaeten.Include(w => w.Art)
                .Where(a => a.AktivitaetenId == aktivitaetId)
                .Select(a => new { a.DatumWiedervorlage, a.TerminId, TerminAktivitaet = a.Art!.TerminAktivitaet, a.ArtId })
                .FirstAsync();

            // The type-right check is skipped only when the input is exactly one user and that
            // user is the current login, so users can add or keep only themselves without type
            // write rights.
            if (users.Length != 1 || users.First().BenutzerId != _benutzerContext.Anmeldekuerzel)
            {
                await _aktivitaetenRechtService.EnsureAktivitaetArtAsync(aktivitaetInfo.ArtId ?? -1, RechtLevel.Schreiben);
            }

            CommittableTransaction? transaction = null;

            if (createInternalTransaction)
            {
                transaction = _ctx.OpenSerializableTransaction();
            }

            var usersOld = await _ctx.WflowUsers.Where(u => u.AktivitaetenId == aktivitaetId).ToListAsync();

            var usersNew = users.Where(u => !usersOld.Select(pair => pair.BenutzerId).ToList().Contains(u.BenutzerId)).ToList();
            if (usersNew.Any())
            {
                // New rows start as not acknowledged, with TerminAnlegen set and the activity's
                // follow-up date copied in.
                var wflowUsers = usersNew.Select(dtoUser => new WflowUsers
                {
                    AktivitaetenId = aktivitaetId,
                    BenutzerId = dtoUser.BenutzerId,
                    Ok = false,
                    TerminAnlegen = true,
                    DatumWiederVorlage = aktivitaetInfo.DatumWiedervorlage,
                    Art = dtoUser.Art
                }).ToList();

                _ctx.WflowUsers.AttachRange(wflowUsers);
                // New users are passed to the appointment service with true after being registered
                // with the context; removed users below go with false before their rows are
                // removed.
                await _terminAktivitaetService.AktualisiereTerminTeilnehmerAsync(aktivitaetInfo.TerminId,
                    aktivitaetInfo.TerminAktivitaet, true, wflowUsers);
            }

            var removedUsers = usersOld.Where(u => !users.Select(dtoUser => dtoUser.BenutzerId).ToList().Contains(u.BenutzerId)).ToList();
            if (removedUsers.Any())
            {
                await _terminAktivitaetService.AktualisiereTerminTeilnehmerAsync(aktivitaetInfo.TerminId,
                    aktivitaetInfo.TerminAktivitaet, false, removedUsers);
                _ctx.WflowUsers.RemoveRange(removedUsers);
            }

            await _ctx.SaveChangesAsync();
            // ignoreAktivitaetenGeandertDatum lets callers such as SaveTerminAktivitaetAsync skip
            // the change stamp.
            if (!ignoreAktivitaetenGeandertDatum)
            {
                await SaveGeaendertAsync(aktivitaetId);
            }

            transaction?.Commit();
            transaction?.Dispose();

            // The result is queried after the commit, so it reflects the stored rows rather than
            // the input array.
            var mapper = _mapperConfigurationFactory.Create(cfg => { cfg.CreateMap<WflowUsers, DtoUserInformiert>(); });

            return await _ctx.WflowUsers.Where(u => u.AktivitaetenId == aktivitaetId)
                .ProjectTo<DtoUserInformiert>(mapper).ToListAsync();
        }

        /// <summary>
        /// Builds a new dictionary on each call, pairing each activity status with its German
        /// display text.
        /// </summary>
        public IDictionary<AktivitaetStatus, string> GetAktivitaetStatusLookup()
        {
            var dict = new Dictionary<AktivitaetStatus, string>
            {
                { AktivitaetStatus.Offen, "Offen" },
                { AktivitaetStatus.InArbeit, "In Arbeit" },
                { AktivitaetStatus.Zurueckgestellt, "Zurückgestellt" },
                { AktivitaetStatus.Erledigt, "Erledigt" }
            };

            return dict;
        }

        /// <summary>
        /// Marks an activity as helpful for the current login and returns the new mark's id; a
        /// second mark by the same login on the same activity throws instead.
        /// </summary>
        public async Task<int> AddHilfreichAsync(int aktivitaetId)
        {
            _logger.LogTrace("{Method} ({aktivitaetId})", nameof(AddHilfreichAsync), aktivitaetId);

            await _rechtService.EnsureZugriffAsync(Alvedor.Api.Shared.Dto.Recht.Recht.Aktivitaeten, RechtLevel.Schreiben);

            // An existing mark is detected by its Id being above zero; when there is no row,
            // FirstOrDefaultAsync yields 0.
            if (await _ctx.WflowHilfreich
                    .Where(h => h.AktivitaetenId == aktivitaetId && h.Benutzer == _benutzerContext.Anmeldekuerzel)
                    .Select(h => h.Id)
                    .FirstOrDefaultAsync() > 0)
            {
                throw new AlvedorInvalidOperationException($"Die Aktivität mit der Id {aktivitaetId} ist für den Benutzer {_benutzerContext.Anmeldekuerzel} bereits auf hilfreich gesetzt.");
            }

            var newHilfreich = new WflowHilfreich
            {
                AktivitaetenId = aktivitaetId,
                Benutzer = _benutzerContext.Anmeldekuerzel,
                Datum = DateTime.Now,
            };

            _ctx.WflowHilfreich.Add(newHilfreich);

            await _ctx.SaveChangesAsync();

            return newHilfreich.Id;
        }

        /// <summary>
        /// Deletes a helpful mark by its id alone, using a key-only stub, after checking general
        /// write access.
        /// </summary>
        public async Task DeleteHilfreichAsync(int id)
        {
            _logger.LogTrace("{Method} ({id})", nameof(DeleteHilfreichAsync), id);

            await _rechtService.EnsureZugriffAsync(Alvedor.Api.Shared.Dto.Recht.Recht.Aktivitaeten, RechtLevel.Schreiben);
            await _ctx.DeleteAsync(new WflowHilfreich { Id = id });
        }

        /// <summary>
        /// Writes the change date (local time) and the current login onto the activity through a
        /// key-only stub, so only those two columns are updated. The returned task is the save
        /// itself, which also flushes any other pending changes in the context.
        /// </summary>
        public Task SaveGeaendertAsync(int aktivitaetId)
        {
            _logger.LogTrace("{Method} ({aktivitaetId})", nameof(SaveGeaendertAsync), aktivitaetId);

            var aktivitaet = new WflowAktivitaeten { AktivitaetenId = aktivitaetId };

            _ctx.Attach(aktivitaet);

            aktivitaet.DatumAenderung = DateTime.Now;
            aktivitaet.UserAenderung = _benutzerContext.Anmeldekuerzel;

            return _ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Sets an activity back to Offen, but only if it is currently Erledigt; for any other
        /// status it returns without writing, and the change stamp is not updated.
        /// </summary>
        public async Task ReOpenAktivitaetAsync(int aktivitaetId)
        {
            _logger.LogTrace("{Method} ({aktivitaetId})", nameof(ReOpenAktivitaetAsync), aktivitaetId);

            var status = await _ctx.WflowAktivitaeten.Where(a => a.AktivitaetenId == aktivitaetId)
                .Select(a => a.Status)
                .FirstOrDefaultAsync();

            if (status != AktivitaetStatus.Erledigt)
            {
                return;
            }

            // The entity is loaded tracked, so changing Status is detected and saved as an update
            // of that one column.
            var wflowAktivitaeten = await _ctx.WflowAktivitaeten.Where(a => a.AktivitaetenId == aktivitaetId).FirstAsync();

            wflowAktivitaeten.Status = AktivitaetStatus.Offen;

            await _ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Returns the appointment id linked to an activity. A missing activity and an activity
        /// without an appointment both produce null and throw the same exception.
        /// </summary>
        public async Task<int> LoadAktivitaetTerminIdAsync(int aktivitaetId)
        {
            _logger.LogTrace("{Method} ({aktivitaetId})", nameof(LoadAktivitaetTerminIdAsync), aktivitaetId);

            var terminId = await _ctx.WflowAktivitaeten.Where(m => m.AktivitaetenId == aktivitaetId).Select(a => a.TerminId)
                .FirstOrDefaultAsync();

            if (terminId is null)
            {
                throw new AlvedorDataException($"Der Termin für die Aktivität mit der Id {aktivitaetId} konnte nicht gefunden werden.");
            }

            return terminId.Value;
        }

        /// <summary>
        /// Returns true when the appointment id is free to link to a new activity. Ids of zero or
        /// below are treated as new appointments and pass without a query; otherwise it passes only
        /// when no activity references the id.
        /// </summary>
        public async Task<bool> EnsureTerminIdMitTerminaktivitaetVerknuepfbar(int terminId)
        {
            _logger.LogTrace("{Method} ({terminId})", nameof(EnsureTerminIdMitTerminaktivitaetVerknuepfbar), terminId);

            if (terminId <= 0)
            {
                return true;
            }

            var terminIdInAktivitaeten = await _ctx.WflowAktivitaeten.Where(m => m.TerminId == terminId).Select(a => a.TerminId)
                .FirstOrDefaultAsync();

            return terminIdInAktivitaeten is null;
        }

        /// <summary>
        /// Erstellt entsprechende Aktivitätenentitäten anhand des mitgegebenen DtoAktivitaetBase.Vorgang.
        /// </summary>
        private WflowAktivitaeten GetAktivitaetenEntitybyVorgang(DtoAktivitaetBase dtoAktivitaetBase)
        {
            // Only Aufgabe maps to the project subclass; every other Vorgang, including null, gets
            // the base entity.
            if (dtoAktivitaetBase.Vorgang is AktivitaetVorgangsart.Aufgabe)
            {
                return new WflowAktivitaetenProjekt();
            }

            return new WflowAktivitaeten();
        }

        /// <summary>
        /// Saves an appointment and creates its linked activity and informed users in one
        /// transaction, returning the appointment id, not the activity id. A free appointment id is
        /// checked first; if any later step throws, disposing the uncommitted transaction rolls
        /// everything back.
        /// </summary>
        public async Task<int> SaveTerminAktivitaetAsync(DtoTermin termin, int aktivitaetenArtId, ArtTerminAktivitaet artTerminAktivitaet)
        {
            _logger.LogTrace("{Method} ({termin}, {aktivitaetenArtId}, {artTerminAktivitaet})", nameof(SaveTerminAktivitaetAsync), termin,
                aktivitaetenArtId, artTerminAktivitaet);

            if (!await EnsureTerminIdMitTerminaktivitaetVerknuepfbar(termin.TerminId))
            {
                throw new AlvedorInvalidOperationException("Die TerminId ist bereits mit einer Aktivität verknüpft!");
            }

            var transaction = _ctx.OpenSerializableTransaction();


            try
            {
                // The appointment is marked as having an activity before it is saved, so the
                // stored appointment carries this kind.
                termin.TerminArt = TerminArt.MitAktivitaet;

                var terminId = await _terminAktivitaetService.SaveTerminAsync(termin, false, true);

                var dtoAktivitaetBase = new DtoAktivitaetBase
                {
                    AdrNrGes = termin.Adresse?.AdrNrGes,
                    Betreff = termin.Betreff,
                    DatumWiedervorlage = termin.ErinnerungAm,
                    Status = AktivitaetStatus.Offen,
                    EigentuemerId = _benutzerContext.Anmeldekuerzel,
                    Privat = termin.Privat,
                    VorgangsNr = termin.Vorgangsnr,
                    ArtId = aktivitaetenArtId,
                    Vorgang = termin.TypId switch
                    {
                        0 => AktivitaetVorgangsart.Aufgabe,
                        1 => AktivitaetVorgangsart.Projekt,
                        2 => AktivitaetVorgangsart.Ticket,
                        _ => AktivitaetVorgangsart.Unbekannt
                    }
                };

                // Passing terminId makes AddAktivitaetAsync treat this as an appointment activity
                // and skip creating a second appointment. Passing false makes it join this
                // transaction instead of opening its own.
                var aktivitaetId = await AddAktivitaetAsync(dtoAktivitaetBase, terminId, false);

                var users = new List<DtoUser>();

                // The lookup for internal staff is started once before the loop; its result pairs
                // a key with a personnel number and is read in the Intern case below.
                var personalnummern = _personalHelper.GetPersonalnummerAsync(termin.MontStrgPers.Where(t => t.PersArt == Model.Entities.Termindaten.Persart.Intern).Select(t => t.PersNr));

                foreach (var dtoTerminTeilnehmer in termin.MontStrgPers)
                {
                    DtoUser? dtoUser = null;
                    // Entries without PersArt are skipped. Teilnehmer entries become Teilnehmer
                    // users, and Extern entries become Informiert users keyed by their PersNr.
                    if (dtoTerminTeilnehmer.PersArt != null)
                    {
                        switch (dtoTerminTeilnehmer.PersArt)
                        {
                            case Model.Entities.Termindaten.Persart.Teilnehmer:
                                dtoUser = new DtoUser { Art = UserArt.Teilnehmer, BenutzerId = dtoTerminTeilnehmer.PersNr };
                                break;
                            case Model.Entities.Termindaten.Persart.Extern:
                                dtoUser = new DtoUser { Art = UserArt.Informiert, BenutzerId = dtoTerminTeilnehmer.PersNr };
                                break;
                            case Model.Entities.Termindaten.Persart.Intern:
                                // Matches the internal entry's PersNr as an integer against the
                                // looked-up personnel numbers and takes the key of the first
                                // match; a PersNr that isn't an integer string makes
                                // Convert.ToInt32 throw.
                                var personalnummer = personalnummern.Result.FirstOrDefault(k => k.Value == Convert.ToInt32(dtoTerminTeilnehmer.PersNr)).Key;

                                // An internal participant with no matching key is left out rather
                                // than added with an empty id.
                                if (!string.IsNullOrEmpty(personalnummer))
                                {
                                    dtoUser = new DtoUser { Art = UserArt.Informiert, BenutzerId = personalnummer };
                                }
                                break;
                        }
                    }

                    if (dtoUser != null)
                    {
                        users.Add(dtoUser);
                    }
                }

                // Joins this transaction and skips the change stamp; since the activity was just
                // created, every user here is new and added as a participant.
                await SaveInformierteBenutzerAsync(aktivitaetId, users.ToArray(), false, true);

                transaction.Commit();

                return terminId;
            }
            finally
            {
                transaction?.Dispose();
            }
        }
    }
}
