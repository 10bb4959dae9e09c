/*
 * Builds the tree of Regie order statuses: four fixed main statuses with their fixed sub-statuses,
 * extended by sub-statuses read from the RegieStatus table. GetAuftragStatusAsync first builds the
 * fixed list in GetStandardStatus, then hands it to GetBenutzerStatus, which attaches each stored
 * row under the main status chosen by its RegieStatusId. Every call creates fresh DTOs, so added
 * rows never pile up between calls. Keys are pipe-separated strings, and the keys built for stored
 * rows reuse only the first character of their main key.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Service.Dto.Regie;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services
{
    internal class RegieStatusService : IRegieStatusService
    {
        #region Felder

        private readonly ILogger<RegieStatusService> _logger;
        private readonly IAlvedorContext _ctx;

        /// <summary>
        /// Main status keys and display texts. Only their first character feeds into the keys of
        /// stored sub-statuses, and the four main keys start with different digits (4, 0, 2, 3), so
        /// derived keys of different groups never collide.
        /// </summary>
        private const string KeyAuftragErhalten = "0|5|99";
        private const string AuftragErhalten = "Auftrag erhalten";
        private const string KeyAuftragAbgeschlossen = "2|6|99";
        private const string AuftragAbgeschlossen = "Auftrag abgeschlossen";
        private const string KeyAuftragNichtErhalten = "3|7|99";
        private const string AuftragNichtErhalten = "Auftrag nicht erhalten";
        private const string KeyAuftragNochNichtVergeben = "4|4|99";
        private const string AuftragNochNichtVergeben = "Auftrag noch nicht vergeben";

        /// <summary>
        /// Keys and texts of the fixed sub-statuses attached in GetStandardStatus; derived keys
        /// have the form digit + "|99|" + Id, so they never equal one of these.
        /// </summary>
        private const string KeyAuftragNichtFreigegeben = "0|0|99";
        private const string AuftragNichtFreigegeben = "nicht freigegeben";
        private const string KeyAuftragOhneRechnung = "1|1|99";
        private const string AuftragOhneRechnung = "ohne Rechnung";
        private const string KeyAuftragRechnungGedruckt = "2|2|99";
        private const string AuftragRechnungGedruckt = "Rechnung gedruckt";
        private const string KeyAuftragOhneRechnungAbgeschlossen = "3|3|99";
        private const string AuftragOhneRechnungAbgeschlossen = "ohne Rechnung abgeschlossen";

        /// <summary>
        /// Separator between the leading digit and the row Id in derived keys, e.g. "0" + "|99|" +
        /// "12" gives "0|99|12".
        /// </summary>
        private const string KeyCombiner = "|99|";

        /// <summary>
        /// RegieStatusId values that pick the main status for a stored row; a row with any other id
        /// is left out.
        /// </summary>
        private const int KeyAuftragNochNichtVergebenGruppe = 1000;
        private const int KeyKeyAuftragErhaltenGruppe = 3000;
        private const int KeyKeyAuftragAbgeschlossenGruppe = 5000;
        private const int KeyKeyAuftragNichtErhaltenGruppe = 7000;

        #endregion

        #region Konstruktor

        public RegieStatusService(
            ILogger<RegieStatusService> logger, IAlvedorContext ctx)
        {
            _logger = logger;
            _ctx = ctx;
        }

        #endregion

        #region Zuweisungen Regie Statustexte

        /// <summary>
        ///     Lädt die standardisierten Statusmeldungen für Regien.
        /// </summary>
        /// <returns>Collection des Types <c>DtoRegieStatus</c> mit allen statusmeldungen beinhaltet</returns>
        public Task<IEnumerable<DtoRegieStatus>> GetAuftragStatusAsync()
        {
            _logger.LogTrace("{Method}()", nameof(GetAuftragStatusAsync));

            // The fixed list has to exist first, because stored rows are only attached to main
            // statuses found in it.
            var standard = GetStandardStatus();

            // The task of GetBenutzerStatus is returned directly, so database errors surface in
            // that task when the caller awaits it.
            return GetBenutzerStatus(standard);
        }

        /// <summary>
        ///     Statische Statusmeldungen erzeugt
        /// </summary>
        /// <returns>Collection des Types <c>DtoRegieStatus</c></returns>
        private IEnumerable<DtoRegieStatus> GetStandardStatus()
        {
            _logger.LogTrace("{Method}()", nameof(GetStandardStatus));

            // Insertion order is the order of the result: not awarded, received, completed, not
            // received.
            var statusliste = new List<DtoRegieStatus>();

            // The not-awarded main status gets no fixed children; only stored rows with
            // RegieStatusId 1000 end up under it.
            var status = new DtoRegieStatus(KeyAuftragNochNichtVergeben, Model.Values.RegieHauptStatus.Offen, AuftragNochNichtVergeben);
            statusliste.Add(status);
 
            // Received gets two fixed children, not released and without invoice, in that order,
            // each carrying the parent's RegieHauptStatus.
            status = new DtoRegieStatus(KeyAuftragErhalten, Model.Values.RegieHauptStatus.Erhalten, AuftragErhalten);
            var unterstatus = new DtoRegieStatus(KeyAuftragNichtFreigegeben, Model.Values.RegieHauptStatus.Erhalten, AuftragNichtFreigegeben);
            status.Unterstatus.Add(unterstatus);
            unterstatus = new DtoRegieStatus(KeyAuftragOhneRechnung, Model.Values.RegieHauptStatus.Erhalten, AuftragOhneRechnung);
            status.Unterstatus.Add(unterstatus);
            statusliste.Add(status);

            status = new DtoRegieStatus(KeyAuftragAbgeschlossen, Model.Values.RegieHauptStatus.Abgeschlossen, AuftragAbgeschlossen);
            unterstatus = new DtoRegieStatus(KeyAuftragRechnungGedruckt, Model.Values.RegieHauptStatus.Abgeschlossen, AuftragRechnungGedruckt);
            status.Unterstatus.Add(unterstatus);
            statusliste.Add(status);

            status = new DtoRegieStatus(KeyAuftragNichtErhalten, Model.Values.RegieHauptStatus.NichtErhalten, AuftragNichtErhalten);
            unterstatus = new DtoRegieStatus(KeyAuftragOhneRechnungAbgeschlossen, Model.Values.RegieHauptStatus.NichtErhalten, AuftragOhneRechnungAbgeschlossen);
            status.Unterstatus.Add(unterstatus);
            statusliste.Add(status);

            // Returned as a List, which GetBenutzerStatus hands back unchanged when the table is
            // empty.
            return statusliste;
        }

        /// <summary>
        ///     Hinzufügen angepasster BenutzerStatusmeldungen
        /// </summary>
        /// <param name="statusListe">Preloaded StatusListe mit Standardmeldungen und Standard-Unterstatus</param>
        /// <returns>Collection des Typs <c>DtoRegieStatus</c></returns>
        private async Task<IEnumerable<DtoRegieStatus>> GetBenutzerStatus(IEnumerable<DtoRegieStatus> statusListe)
        {
            _logger.LogTrace("{Method} ({statusListe})", nameof(GetBenutzerStatus), statusListe);

            // Rows come in descending SortIndex and are appended after the fixed children, so a
            // row with SortIndex 5 lands before one with SortIndex 2 under the same main status.
            var benutzerStatus = await _ctx.RegieStatus
                                            .OrderByDescending(r => r.SortIndex)
                                            .ToListAsync();

            if (!benutzerStatus.Any())
            {
                return statusListe;
            }

            // A new List over the same DTO objects; adding to their Unterstatus changes the
            // objects GetStandardStatus built.
            var eimerListe = statusListe.ToList();
            
            foreach (var bms in benutzerStatus)
            {
                // Unknown RegieStatusId values map to the empty string.
                var keyselector = bms.RegieStatusId switch
                {
                   KeyAuftragNochNichtVergebenGruppe => KeyAuftragNochNichtVergeben,
                   KeyKeyAuftragErhaltenGruppe => KeyAuftragErhalten,
                   KeyKeyAuftragAbgeschlossenGruppe => KeyAuftragAbgeschlossen,
                   KeyKeyAuftragNichtErhaltenGruppe => KeyAuftragNichtErhalten,
                    _ => ""
                };

                var hauptgruppe = eimerListe.FirstOrDefault(a => a.Key == keyselector);
                
                // Rows with an unknown group or without a matching main status are skipped, with
                // no error and no log entry.
                if (string.IsNullOrEmpty(keyselector) || hauptgruppe is null)
                {
                    continue;
                }
          
                // Key is the main key's first character plus "|99|" plus the row Id, e.g. main
                // "2|6|99" and Id 17 give "2|99|17"; the RegieHauptStatus comes from the parent
                // and the text from the row.
                var addstatus = new DtoRegieStatus(keyselector[..1] + KeyCombiner + bms.Id.ToString(), hauptgruppe.Value, bms.RegieStatusText);
                hauptgruppe.Unterstatus.Add(addstatus);
            }

            // Returns the copy holding the added children, not the sequence that was passed in.
            return eimerListe;
        }

        #endregion
    }
}
