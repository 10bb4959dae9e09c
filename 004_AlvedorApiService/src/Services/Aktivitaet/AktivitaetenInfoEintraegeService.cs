/*
 * Records the info entries (WflowInfos rows) attached to activities: system entries that log a
 * field change, and user entries that are added, edited or deleted. Each public
 * AddSystemInfoEintrag method fills one of the German format constants, resolving descriptions
 * through the art, priority or feedback-type services where needed. All of them go through the
 * private writer, which stamps the current login and time and saves. User entry operations first
 * run the access checks: the general right, that the activity exists, privacy ownership, the right
 * to write other owners' activities, the art right and entry authorship. After writing, they mark
 * the activity as changed through IAktivitaetenService.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;

namespace Alvedor.Api.Service.Services.Aktivitaet
{
    /// <summary>
    /// Implements IAktivitaetenInfoeintraegeService. Every write path ends in
    /// _ctx.SaveChangesAsync, so each call persists on its own rather than in a larger unit of
    /// work.
    /// </summary>
    internal class AktivitaetenInfoEintraegeService : IAktivitaetenInfoeintraegeService
    {
        /// <summary>
        /// Message templates for system entries; the {0} and {1} placeholders are filled by
        /// string.Format with the previous and the new value, in that order.
        /// </summary>
        private const string InfotextErledigt = "erledigt";
        private const string InfotextDelegiert = "Delegiert an {0}";
        private const string InfotextArtGeaendert = "Art von {0} auf {1} geändert";
        private const string InfotextPrioGeaendert = "Priorität von \"{0}\" auf \"{1}\" geändert";
        private const string InfotextDatumZuErledigenBisGeaendert = "Datum zu erledigen bis von {0} auf {1} geändert";
        private const string InfotextRueckmeldeArtGeaendert = "Aktive Rückmeldung wurde von \"{0}\" auf \"{1}\" geändert";
        private const string InfotextAdrNrGesGeaendert = "Hauptadresse von \"{0}\" auf \"{1}\" geändert";
        private const string InfotextAnsprechpartnerGeaendert = "Hauptansprechpartner von Id \"{0}\" auf Id \"{1}\" geändert";
        private const string InfotextVorgangGeaendert = "Vorgang von \"{0}\" auf \"{1}\" geändert";
        /// <summary>
        /// Substituted for a null date in the due-date message, so a first-time set reads as a
        /// change from "nicht gesetzt" to the new date.
        /// </summary>
        private const string InfotextNochNichtGesetzt = "nicht gesetzt";
        private const string InfotextAufPrivatGesetzt = "Aktivität auf \"privat\"";
        private const string InfotextAufOeffentlichGesetzt = "nicht gesetzt";
        /// <summary>
        /// An entry whose text starts with one of these characters may be edited or deleted by
        /// users other than its author; all other entries are restricted to their InfoUser.
        /// </summary>
        private static readonly char[] InfotextBearbeitenErlaubtCharacter = ['@', '#'];

        /// <summary>
        /// Injected collaborators: the database context plus the rights, activity and lookup
        /// services used to check access and to build readable descriptions.
        /// </summary>
        private readonly IAlvedorContext _ctx;
        private readonly IAktivitaetenService _aktivitaetenService;
        private readonly IAktivitaetenArtService _aktivitaetenArtService;
        private readonly ILogger<AktivitaetenInfoEintraegeService> _logger;
        private readonly IAktivitaetenRechtService _aktivitaetenRechtService;
        private readonly IBenutzerContext _benutzerContext;
        private readonly IAktivitaetenPrioService _aktivitaetenPrioService;
        private readonly IAktivitaetenRueckmeldeArtService _aktivitaetenRueckmeldeArtService;
        private readonly IRechtService _rechtService;

        public AktivitaetenInfoEintraegeService(IAlvedorContext ctx,
            IAktivitaetenService aktivitaetenService,
            IAktivitaetenArtService aktivitaetenArtService,
            ILogger<AktivitaetenInfoEintraegeService> logger,
            IAktivitaetenRechtService aktivitaetenRechtService,
            IBenutzerContext benutzerContext,
            IAktivitaetenPrioService aktivitaetenPrioService,
            IAktivitaetenRueckmeldeArtService aktivitaetenRueckmeldeArtService,
            IRechtService rechtService)
        {
            _ctx = ctx;
            _aktivitaetenService = aktivitaetenService;
            _aktivitaetenArtService = aktivitaetenArtService;
            _logger = logger;
            _aktivitaetenRechtService = aktivitaetenRechtService;
            _benutzerContext = benutzerContext;
            _aktivitaetenPrioService = aktivitaetenPrioService;
            _aktivitaetenRueckmeldeArtService = aktivitaetenRueckmeldeArtService;
            _rechtService = rechtService;
        }

        public Task AddSystemInfoEintragErledigtAsync(int aktivitaetId)
        {
            _logger.LogTrace("{Method} ({aktivitaetId})", nameof(AddSystemInfoEintragErledigtAsync), aktivitaetId);

            return AddSystemInfoEintragAsync(aktivitaetId, InfotextErledigt);
        }

        public Task AddSystemInfoEintragEigentuemerAsync(int aktivitaetId, string eigentuemer)
        {
            _logger.LogTrace("{Method} ({aktivitaetId}, {eigentuemer})", nameof(AddSystemInfoEintragEigentuemerAsync), aktivitaetId, eigentuemer);

            var infotext = string.Format(InfotextDelegiert, eigentuemer);
            return AddSystemInfoEintragAsync(aktivitaetId, infotext);
        }

        public async Task AddSystemInfoEintragArtAsync(int aktivitaetId, int? bisherigeArt, int? neueArt)
        {
            _logger.LogTrace("{Method} ({aktivitaetId}, {bisherigeArt}, {neuArt})", nameof(AddSystemInfoEintragArtAsync), aktivitaetId, bisherigeArt, neueArt);

            var bisherigeBezeichnung = await _aktivitaetenArtService.GetBezeichnungByArtId(bisherigeArt);
            var neuBezeichnung = await _aktivitaetenArtService.GetBezeichnungByArtId(neueArt);

            var infotext = string.Format(InfotextArtGeaendert, bisherigeBezeichnung, neuBezeichnung);
            await AddSystemInfoEintragAsync(aktivitaetId, infotext);
        }

        public async Task AddSystemInfoEintragPrioAsync(int aktivitaetId, WflowPrioritaeten bisherigePrio, int? neuePrioId)
        {
            _logger.LogTrace("{Method} ({aktivitaetId}, {bisherigePrio}, {neuePrioId})", nameof(AddSystemInfoEintragPrioAsync), aktivitaetId, bisherigePrio, neuePrioId);

            // The previous priority is available as an entity, so its description is built locally
            // from its number and text, while the new one is known only by id and must be looked
            // up.
            var bisheriegbezeichnung = _aktivitaetenPrioService.BuildPrioBezeichnung((int?)bisherigePrio.Prioritaet, bisherigePrio.Bezeichnung);
            var neuePrio = await _aktivitaetenPrioService.GetBezeichnungByPrioId(neuePrioId);

            var logtext = string.Format(InfotextPrioGeaendert, bisheriegbezeichnung, neuePrio);
            await AddSystemInfoEintragAsync(aktivitaetId, logtext);
        }

        /// <summary>
        /// Shared writer for every system entry: it creates a new row of type SystemMeldung for the
        /// activity and saves it immediately. Creation and info fields both receive the current
        /// login and DateTime.Now, so author and creator always match here.
        /// </summary>
        private Task AddSystemInfoEintragAsync(int aktivitaetId, string infoEintrag)
        {
            _logger.LogTrace("{Method} ({aktivitaetId}, {infoEintrag})", nameof(AddSystemInfoEintragAsync), aktivitaetId, infoEintrag);

            var systemInfoEintrag = new WflowInfos { AktivitaetenId = aktivitaetId };

            // Attach puts the new instance under the context's change tracking; the values
            // assigned below are what SaveChangesAsync writes.
            _ctx.Attach(systemInfoEintrag);
            systemInfoEintrag.AktivitaetenId = aktivitaetId;
            systemInfoEintrag.Info = infoEintrag;
            systemInfoEintrag.DatumErfasst = DateTime.Now;
            systemInfoEintrag.UserErfasst = _benutzerContext.Anmeldekuerzel;
            systemInfoEintrag.InfoDatum = DateTime.Now;
            systemInfoEintrag.InfoUser = _benutzerContext.Anmeldekuerzel;
            systemInfoEintrag.InfoArt = InfoArt.SystemMeldung;

            return _ctx.SaveChangesAsync();
        }


        /// <summary>
        /// Creates a user-authored entry and returns the InfoId assigned once the row is saved. The
        /// access check runs first, so a refused caller leaves no row behind.
        /// </summary>
        public async Task<int> AddInfoEintragAsync(DtoInfoEintrag infoEintrag)
        {
            _logger.LogTrace("{Method} ({infoEintrag})", nameof(AddInfoEintragAsync), infoEintrag);

            await EnsureZugriffAktivitaetUndInfoeintragAsync(infoEintrag);

            var newInfoEintrag = new WflowInfos
            {
                AktivitaetenId = infoEintrag.AktivitaetenId,
                Info = infoEintrag.Info.NormalizeLineEndings(),
                InfoDatum = infoEintrag.InfoDatum,
                InfoUser = _benutzerContext.Anmeldekuerzel,
                InfoArt = InfoArt.Eintrag,
                DatumErfasst = DateTime.Now,
                UserErfasst = _benutzerContext.Anmeldekuerzel
            };

            _ctx.WflowInfos.Add(newInfoEintrag);
            // Saving before the activity calls makes the entry exist before the activity is marked
            // changed and reopened. InfoId is read after this save.
            await _ctx.SaveChangesAsync();

            // An entry without an activity id is stored detached from any activity, and no
            // activity is touched.
            if (infoEintrag.AktivitaetenId.HasValue)
            {
                await _aktivitaetenService.SaveGeaendertAsync(infoEintrag.AktivitaetenId.Value);
                // Adding an entry also reopens the activity, whereas editing in
                // SaveInfoEintragAsync only marks it changed.
                await _aktivitaetenService.ReOpenAktivitaetAsync(infoEintrag.AktivitaetenId.Value);
            }
            return newInfoEintrag.InfoId;
        }

        /// <summary>
        /// Throws unless the current user may access the activity. The checks run in this order:
        /// the general read right on activities, that the activity exists, the privacy rule, the
        /// right to write activities owned by someone else, and read rights on the activity's art.
        /// </summary>
        private async Task EnsureZugriffAktivitaetAsync(int aktivitaetenId)
        {
            _logger.LogTrace("{Method} ({aktivitaetenId})", nameof(EnsureZugriffAktivitaetAsync), aktivitaetenId);

            await _rechtService.EnsureZugriffAsync(Recht.Aktivitaeten, RechtLevel.Lesen);

            // Only the owner, the privacy flag and the art are projected, which is all the checks
            // below need.
            var aktivitaet = await _ctx.WflowAktivitaeten
                .Where(a => a.AktivitaetenId == aktivitaetenId)
                .Select(a => new
                {
                    AktuellerEigentuemer = a.EigentuemerId,
                    a.Privat,
                    a.ArtId
                })
                .FirstOrDefaultAsync();

            if (aktivitaet == null)
            {
                throw new AlvedorDataException($"Es wurde keine Aktivität mit Id {aktivitaetenId} gefunden.");
            }

            // Privat is compared with true, so a null flag counts as not private. The owner
            // comparison ignores case using the current culture, so a login stored with different
            // casing still matches.
            if (aktivitaet.Privat == true && !string.Equals(aktivitaet.AktuellerEigentuemer, _benutzerContext.Anmeldekuerzel, System.StringComparison.CurrentCultureIgnoreCase))
            {
                throw new AlvedorInvalidOperationException("Infoeinträge von privaten Aktivitäten können nur durch den Eigentümer editiert oder gelöscht werden.");
            }

            await _aktivitaetenRechtService.EnsureAktivitaetenNichtEigeneSchreibenAsync(aktivitaet.AktuellerEigentuemer);
            // An activity without an art is checked against id -1 instead of being skipped.
            await _aktivitaetenRechtService.EnsureAktivitaetArtAsync(aktivitaet.ArtId ?? -1, RechtLevel.Lesen);
        }

        /// <summary>
        /// Shared guard for adding and saving entries. It checks the target activity, then the
        /// activity the stored entry currently belongs to if that differs. Finally it enforces
        /// authorship unless the stored text starts with a free-edit character.
        /// </summary>
        private async Task EnsureZugriffAktivitaetUndInfoeintragAsync(DtoInfoEintrag infoEintrag)
        {
            _logger.LogTrace("{Method} ({infoEintrag})", nameof(EnsureZugriffAktivitaetUndInfoeintragAsync), infoEintrag);

            if (infoEintrag.AktivitaetenId != null)
            {
                await EnsureZugriffAktivitaetAsync(infoEintrag.AktivitaetenId.Value);
            }

            // When no row has this InfoId (for example a new entry), the projection is null and
            // the authorship check below is skipped.
            var oldInfoeintrag = await _ctx.WflowInfos
                .Where(i => i.InfoId == infoEintrag.InfoId)
                .Select(i => new
                {
                    i.Info,
                    i.InfoUser,
                    i.AktivitaetenId,
                })
                .FirstOrDefaultAsync();

            // Moving an entry to another activity requires access to the old activity as well.
            // Otherwise a user could move an entry out of an activity they cannot access.
            if (oldInfoeintrag?.AktivitaetenId != null && oldInfoeintrag.AktivitaetenId != infoEintrag.AktivitaetenId)
            {
                await EnsureZugriffAktivitaetAsync(oldInfoeintrag.AktivitaetenId.Value);
            }

            // Example: another user's entry reading "#Rückruf" passes because it starts with '#',
            // while "Rückruf" by another user throws.
            if (oldInfoeintrag != null
                && oldInfoeintrag.InfoUser != _benutzerContext.Anmeldekuerzel
                && !InfotextBearbeitenErlaubtCharacter.Any(oldInfoeintrag.Info.StartsWith))
            {
                throw new AlvedorInvalidOperationException("Fremder Infoeintrag kann kann nicht bearbeitet werden.");
            }
        }

        /// <summary>
        /// Updates an entry's text. If no row with the given InfoId exists, it creates one with
        /// that id, the caller's activity and date, and the current user as author. Change date and
        /// change user are set on both paths.
        /// </summary>
        public async Task SaveInfoEintragAsync(DtoInfoEintrag infoEintrag)
        {
            _logger.LogTrace("{Method} ({infoEintrag})", nameof(SaveInfoEintragAsync), infoEintrag);

            await EnsureZugriffAktivitaetUndInfoeintragAsync(infoEintrag);

            var dbInfoEintrag = await _ctx.WflowInfos.FirstOrDefaultAsync(info => info.InfoId == infoEintrag.InfoId);
            if (dbInfoEintrag == null)
            {
                // Attaching with the caller's InfoId keeps the id from the DTO instead of letting
                // the insert path assign one.
                dbInfoEintrag = new() { InfoId = infoEintrag.InfoId };

                _ctx.Attach(dbInfoEintrag);
                dbInfoEintrag.AktivitaetenId = infoEintrag.AktivitaetenId;
                dbInfoEintrag.InfoDatum = infoEintrag.InfoDatum;
                dbInfoEintrag.InfoUser = _benutzerContext.Anmeldekuerzel;
                dbInfoEintrag.InfoArt = InfoArt.Eintrag;
            }

            dbInfoEintrag.Info = infoEintrag.Info.NormalizeLineEndings();
            dbInfoEintrag.DatumAenderung = DateTime.Now;
            dbInfoEintrag.UserAenderung = _benutzerContext.Anmeldekuerzel;

            await _ctx.SaveChangesAsync();

            if (infoEintrag.AktivitaetenId.HasValue)
            {
                await _aktivitaetenService.SaveGeaendertAsync(infoEintrag.AktivitaetenId.Value);
            }
        }

        /// <summary>
        /// Deletes an entry after loading its activity, art, text and author in one projection.
        /// Deleting needs Bearbeiten on the art, which is stricter than the Lesen checked inside
        /// EnsureZugriffAktivitaetAsync.
        /// </summary>
        public async Task DeleteInfoEintragAsync(int infoEintragId)
        {
            _logger.LogTrace("{Method} ({infoEintragId})", nameof(DeleteInfoEintragAsync), infoEintragId);

            var aktivitaet = await _ctx.WflowInfos
                .Where(i => i.InfoId == infoEintragId)
                .Select(i => new
                {
                    i.AktivitaetenId,
                    i.Aktivitaet.ArtId,
                    i.Info,
                    i.InfoUser
                })
                .FirstOrDefaultAsync();

            // Throws both when the entry does not exist and when it exists without an activity, so
            // unlinked entries cannot be deleted here.
            if (aktivitaet?.AktivitaetenId == null)
            {
                throw new AlvedorDataException($"Es wurde keine Aktivitaet zu Infoeintrag mit Id {infoEintragId} gefunden.");
            }

            await EnsureZugriffAktivitaetAsync(aktivitaet.AktivitaetenId.Value);
            await _aktivitaetenRechtService.EnsureAktivitaetArtAsync(aktivitaet.ArtId ?? -1, RechtLevel.Bearbeiten);

            // The same authorship rule as for editing: only the author may delete, unless the text
            // starts with '@' or '#'.
            if (aktivitaet.InfoUser != _benutzerContext.Anmeldekuerzel
                && !InfotextBearbeitenErlaubtCharacter.Any(aktivitaet.Info.StartsWith))
            {
                throw new AlvedorInvalidOperationException("Fremder Infoeintrag kann nicht gelöscht werden.");
            }

            // Only the key is set on the instance handed to DeleteAsync, so the full row is not
            // loaded just to remove it.
            var toDeleteInfoEintrag = new WflowInfos { InfoId = infoEintragId };
            await _ctx.DeleteAsync(toDeleteInfoEintrag);

            // The activity is marked changed only after the delete has completed.
            await _aktivitaetenService.SaveGeaendertAsync(aktivitaet.AktivitaetenId.Value);
        }

        public async Task AddSystemInfoEintragDatumZuErledigenBisAsync(int aktivitaetId, DateTime? bisherigesDatum, DateTime? neuesDatum)
        {
            _logger.LogTrace("{Method} ({aktivitaetId}, {bisherigesDatum}, {neuesDatum})", nameof(AddSystemInfoEintragDatumZuErledigenBisAsync), aktivitaetId, bisherigesDatum, neuesDatum);

            // Nullable comparison: two nulls are equal and write nothing, while null against a
            // value counts as a change.
            if (bisherigesDatum == neuesDatum)
            {
                return;
            }

            // Dates are rendered with DateTime.ToString in the current culture; a missing side is
            // shown as InfotextNochNichtGesetzt.
            var infotext = string.Format(InfotextDatumZuErledigenBisGeaendert, bisherigesDatum.HasValue ? bisherigesDatum.ToString() : InfotextNochNichtGesetzt, neuesDatum.HasValue ? neuesDatum.ToString() : InfotextNochNichtGesetzt);
            await AddSystemInfoEintragAsync(aktivitaetId, infotext);
        }

        public Task AddSystemInfoEintragPrivatAsync(int aktivitaetId, bool privat)
        {
            _logger.LogTrace("{Method} ({aktivitaetId}, {privat})", nameof(AddSystemInfoEintragPrivatAsync), aktivitaetId, privat);

            var infotext = privat ? InfotextAufPrivatGesetzt : InfotextAufOeffentlichGesetzt;
            return AddSystemInfoEintragAsync(aktivitaetId, infotext);
        }

        public async Task AddSystemInfoEintragAdresseAsync(int aktivitaetId, string bisherigesAdresskuerzel, string neuesAdresskuerzel)
        {
            _logger.LogTrace("{Method} ({aktivitaetId}, {bisherigesAdresskuerzel}, {neuesAdresskuerzel})", nameof(AddSystemInfoEintragAdresseAsync), aktivitaetId, bisherigesAdresskuerzel, neuesAdresskuerzel);

            // An unchanged address abbreviation writes no entry; the comparison is ordinal and
            // case-sensitive.
            if (bisherigesAdresskuerzel == neuesAdresskuerzel)
            {
                return;
            }

            var infotext = string.Format(InfotextAdrNrGesGeaendert, bisherigesAdresskuerzel, neuesAdresskuerzel);
            await AddSystemInfoEintragAsync(aktivitaetId, infotext);
        }

        public async Task AddSystemInfoEintragAnsprechpartnerAsync(int aktivitaetId, long bisherigeAnsprechpartnerId, long neueAnsprechpartnerId)
        {
            _logger.LogTrace("{Method} ({aktivitaetId}, {bisherigeAnsprechpartnerId}, {neueAnsprechpartnerId})", nameof(AddSystemInfoEintragAnsprechpartnerAsync), aktivitaetId, bisherigeAnsprechpartnerId, neueAnsprechpartnerId);

            // Contact person ids are logged as raw numbers, not names, and equal ids write
            // nothing.
            if (bisherigeAnsprechpartnerId == neueAnsprechpartnerId)
            {
                return;
            }

            var infotext = string.Format(InfotextAnsprechpartnerGeaendert, bisherigeAnsprechpartnerId, neueAnsprechpartnerId);
            await AddSystemInfoEintragAsync(aktivitaetId, infotext);
        }

        /// <summary>
        /// Unlike the date, address and contact methods, this one writes an entry even when both
        /// values are the same.
        /// </summary>
        public Task AddSystemInfoEintragVorgangAsync(int aktivitaetId, DtoVorgang bisherigerVorgang, DtoVorgang neuerVorgang)
        {
            _logger.LogTrace("{Method} ({aktivitaetId}, {bisherigerVorgang}, {neuerVorgang})", nameof(AddSystemInfoEintragVorgangAsync), aktivitaetId, bisherigerVorgang, neuerVorgang);

            var infotext = string.Format(InfotextVorgangGeaendert, BuildVorgangText(bisherigerVorgang), BuildVorgangText(neuerVorgang));
            return AddSystemInfoEintragAsync(aktivitaetId, infotext);
        }

        public Task AddSystemInfoEintragRueckmeldungAsync(int aktivitaetId, AktiveRueckmeldungArt bisherigeArt, AktiveRueckmeldungArt neueArt)
        {
            _logger.LogTrace("{Method} ({aktivitaetId}, {bisherigeArt}, {neueArt})", nameof(AddSystemInfoEintragRueckmeldungAsync), aktivitaetId, bisherigeArt, neueArt);

            // The lookup maps each feedback type to its display text; both the old and the new
            // value are resolved through it.
            var aktivitaetenRueckmeldeArten = _aktivitaetenRueckmeldeArtService.GetRueckmeldeArtLookup();

            var message = string.Format(InfotextRueckmeldeArtGeaendert, aktivitaetenRueckmeldeArten[bisherigeArt], aktivitaetenRueckmeldeArten[neueArt]);
            return AddSystemInfoEintragAsync(aktivitaetId, message);
        }

        /// <summary>
        /// Builds "Vorgang - VorgangNummer" and appends the second number in parentheses only when
        /// it is non-empty. Example: Vorgang "Auftrag", number 12 and VorgangNummer2 "B7" give
        /// "Auftrag - 12 (B7)"; with an empty VorgangNummer2 the result is "Auftrag - 12".
        /// </summary>
        private string BuildVorgangText(DtoVorgang vorgang)
        {
            if (!string.IsNullOrEmpty(vorgang.VorgangNummer2))
            {
                return $"{vorgang.Vorgang} - {vorgang.VorgangNummer} ({vorgang.VorgangNummer2})";
            }
            return $"{vorgang.Vorgang} - {vorgang.VorgangNummer}";
        }
    }
}
