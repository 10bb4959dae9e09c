/*
 * Exposes assembly-order (MontJourn) operations and time-recording setup for the current user,
 * whose personal number and login abbreviation come from the user context and are stamped on new
 * and edited rows. Creating an order first creates an appointment with the user as participant,
 * then the order header with that appointment id, then a logbook entry. Adding a position resolves
 * its title, reads the last position number stored under the order number and title, derives the
 * next number and inserts the row. Write methods save through the shared context once their own
 * changes are made, and lookups of orders, bookings and positions return false or throw when
 * nothing matches.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Dto.Personal;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Enums.MobilerMonteur;
using Alvedor.Api.Service.Enums.Zeiterfassung;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.MfrConnect.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MfrConnect
{
    /// <summary>
    /// Dependencies are captured through the primary constructor and stay available to every
    /// method, so the EF context instance is shared by all calls made on one service object.
    /// </summary>
    internal class MfrConnectService
        (
            ILogger<MfrConnectService> _logger,
            IAlvedorContext _ctx,
            IBenutzerContext _benutzerContext,
            ITerminService _terminService,
            IMapperConfigurationFactory _mapperConfigurationFactory,
            IZeiterfassungService _zeiterfassungService,
            ILohnartService _lohnartService,
            IZeiterfassungEinstellungService _zeiterfassungEinstellungService,
            IRegelarbeitzeitService _regelarbeitzeitService,
            IMontageAuftragService _montageAuftragService,
            IMontageauftragPositionService _montageauftragPositionService,
            IPositionHelper _positionHelper,
            IMontageAuftragHelperService _montageAuftragHelperService,
            IMobilerMonteurLogbuchService _mobilerMonteurLogbuchService
        ) : IMfrConnectService
    {
        /// <summary>
        /// Each await runs only after the previous one finishes, so the four loads run one after
        /// another. The Mfr-specific DTO is returned through its base type.
        /// </summary>
        public async Task<DtoZeiterfassungSetup> GetSetup()
        {
            _logger.LogTrace("{Method})", nameof(GetSetup));

            DtoZeiterfassungSetupMfr result = new DtoZeiterfassungSetupMfr
            {
                PersonalNr = _benutzerContext.Personalnummer,
                Taetigkeiten = await _lohnartService.LoadTaetigkeitenAsync(),
                Lohnarten = await _lohnartService.LoadLohnartenAsync(),
                Regelarbeitszeit = await _regelarbeitzeitService.LoadRegelarbeitszeitZuBenutzerAsync(),
                Einstellungen = (await _zeiterfassungEinstellungService.LoadEinstellungenAsync()).Grunddaten
            };
            // The error-number lookup is attached after the object initializer, on the Lookups
            // object of the result, converted by AsSetupLookup.
            result.Lookups.Fehlernummern = _zeiterfassungService.GetFehlernummernLookup().AsSetupLookup();

            return result;
        }

        /// <summary>
        /// A missing order raises AlvedorDataException instead of returning false as the delete
        /// methods do.
        /// </summary>
        public async Task CancelMontageauftragAsync(int montageauftragId)
        {
            _logger.LogTrace("{Method} ({montageauftragId})", nameof(CancelMontageauftragAsync), montageauftragId);
            MontJourn montageauftrag = await _ctx.MontJourn
                .Where(m => m.MontJournId == montageauftragId)
                .FirstOrDefaultAsync();

            if (montageauftrag == null)
            {
                throw new AlvedorDataException($"Der angegebene Montageauftrag mit der Id {montageauftragId} konnte nicht gefunden werden.");
            }

            // Status, edit date and edit user are saved before the appointment is touched, so the
            // order stays cancelled even if the appointment status update then fails.
            montageauftrag.Status = Model.Values.Montageauftrag.Status.ErledigtStorniert;
            montageauftrag.EditDate = DateTime.Now;
            montageauftrag.EditUser = _benutzerContext.Anmeldekuerzel;
            await _ctx.SaveChangesAsync();
            // Only a positive TerminId is treated as a linked appointment; 0 skips the appointment
            // update.
            if (montageauftrag.TerminId > 0)
            {
                await _terminService.SaveStatusAsync(montageauftrag.TerminId, TerminStatus.Storniert);
            }
        }

        public Task<DtoMontageauftrag> LoadMontageauftragAsync(int montageauftragId)
        {
            _logger.LogTrace("{Method} ({montageauftragId})", nameof(LoadMontageauftragAsync), montageauftragId);
            // Loading is left to the order service, with DtoMontageauftrag as the requested result
            // type.
            return _montageAuftragService.LoadMontageauftragAsync<DtoMontageauftrag>(montageauftragId);
        }

        public Task<DtoZeiterfassungResults> AddZeitmeldungAsync(IList<DtoZeitmeldung> zeitmeldungen)
        {
            _logger.LogTrace("{Method} ({zeitmeldungen})", nameof(AddZeitmeldungAsync), zeitmeldungen);
            // The whole list is passed on unchanged; results come from the time-recording service.
            return _zeiterfassungService.AddZeitmeldungenAsync(zeitmeldungen);
        }

        /// <summary>
        /// Returns false when no booking has the given id, true after the row is removed and saved.
        /// </summary>
        public async Task<bool> DeleteZeitmeldungAsync(int zeitbuchungId)
        {
            _logger.LogTrace("{Method} ({zeitbuchungId})", nameof(DeleteZeitmeldungAsync), zeitbuchungId);
            MontJournMonteureStunden? dataToDelete = _ctx.MontJournMonteureStunden.FirstOrDefault(x => x.MontJournMonteureStundenId == zeitbuchungId);

            if (dataToDelete != null)
            {
                _ctx.MontJournMonteureStunden.Remove(dataToDelete);
                await _ctx.SaveChangesAsync();
                return true;
            }

            return false;
        }

        public async Task<IEnumerable<DtoMontageauftragPosition>> LoadMontageauftragsPositionenAsync(int montageauftragId)
        {
            _logger.LogTrace("{Method} ({montageauftragId})", nameof(LoadMontageauftragsPositionenAsync), montageauftragId);
            // The mapping configuration is built on every call. Nullable numeric columns map to 0,
            // for example PosEP null gives Einzelpreis 0, while text columns keep null.
            IConfigurationProvider cfg = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<MontJournPos, DtoMontageauftragPosition>()
                    .ForMember(m => m.ArtNr, opt => opt.MapFrom(m => m.PosArtNr))
                    .ForMember(m => m.Einheit, opt => opt.MapFrom(m => m.PosEinh))
                    .ForMember(m => m.Einzelpreis, opt => opt.MapFrom(m => m.PosEP ?? 0))
                    .ForMember(m => m.Kurztext1, opt => opt.MapFrom(m => m.PosText1))
                    .ForMember(m => m.Kurztext2, opt => opt.MapFrom(m => m.PosText2))
                    .ForMember(m => m.Materialanteil, opt => opt.MapFrom(m => m.PosMat ?? 0))
                    .ForMember(m => m.MaterialanteilNetto, opt => opt.MapFrom(m => m.PosNMat ?? 0))
                    .ForMember(m => m.Menge, opt => opt.MapFrom(m => m.PosMenge ?? 0))
                    .ForMember(m => m.PreisEinheit, opt => opt.MapFrom(m => m.PosPEinh ?? 0))
                    .ForMember(m => m.Titel, opt => opt.MapFrom(m => m.PosTitel))
                    .ForMember(m => m.Verkaufspreis1, opt => opt.MapFrom(m => m.PosVK1 ?? 0))
                    .ForMember(m => m.Verkaufspreis2, opt => opt.MapFrom(m => m.PosVK2 ?? 0))
                    .ForMember(m => m.Verkaufspreis3, opt => opt.MapFrom(m => m.PosVK3 ?? 0))
                    .ForMember(m => m.VertragId, opt => opt.MapFrom(m => m.FkVertragId))
                    ;
            });
            // ProjectTo turns the mapping into the query's select, so only mapped columns are
            // read. Positions are matched by header id here, not by order number, and an order
            // without positions yields an empty list.
            return await _ctx.MontJournPos
                .Where(m => m.MontJournId == montageauftragId)
                .ProjectTo<DtoMontageauftragPosition>(cfg)
                .ToListAsync();
        }

        public async Task<int> AddMontageauftragAsync(DtoMontageauftrag montageauftrag)
        {
            _logger.LogTrace("{Method} ({montageauftrag})", nameof(AddMontageauftragAsync), montageauftrag);
            // The order number is checked by the helper service before any appointment or header
            // is written.
            await _montageAuftragHelperService.EnsureMontageauftragsNummerNochNichtVorhandenAsync(montageauftrag.Auftragsnr);
            // The appointment is created first so that its id can be stored in TerminId. It is
            // built from the incoming Vorgangsart, not from the fixed value set below.
            int terminId = await AddTerminAsync(montageauftrag);

            var newMontjourn = new MontJourn
            {
                Montageauftragsnummer = montageauftrag.Auftragsnr,
                VorgangsNr = montageauftrag.Vorgangsnr,
                Vorgangsart = Vorgangsart.Regieauftrag,
                WAnlagenNr = montageauftrag.WartungsanlagenNr,
                Betreff = montageauftrag.Betreff,
                Bemerkung = montageauftrag.Bemerkung,
                AdrNrGes = montageauftrag.AuftraggeberAdresse?.AdrNrGes,
                Vorname = montageauftrag.AuftraggeberAdresse?.Vorname,
                Zusatz = montageauftrag.AuftraggeberAdresse?.Zusatz,
                Name = montageauftrag.AuftraggeberAdresse?.Name,
                Strasse = montageauftrag.AuftraggeberAdresse?.Strasse,
                PLZ = montageauftrag.AuftraggeberAdresse?.Ort.Plz,
                Ort = montageauftrag.AuftraggeberAdresse?.Ort.Ort,
                AuftrGeber = montageauftrag.AuftrGeber,
                RegiezuProjekt = montageauftrag.RegieZuProjekt,
                TerminId = terminId,
                Termin = montageauftrag.TerminVon,
                TerminBis = montageauftrag.TerminBis,
                Status = Model.Values.Montageauftrag.Status.AUF_10_Im_trieb,
                Hauptmonteur = _benutzerContext.Personalnummer,
                CreateDate = DateTime.Now,
                CreateUser = _benutzerContext.Anmeldekuerzel,
                MontageauftragsArt = Auftragsart.NichtMobil,
                MOBStatus = MobStatus.Nicht_relevant,
                AbtNr = montageauftrag.Abteilungsnummer ?? 0,
                AuftrErledigt = Abschlussart.Offen,
                Kontakt1 = montageauftrag.Kontakt1,
                Kontakt2 = montageauftrag.Kontakt2,
                Kontakt3 = montageauftrag.Kontakt3,
                RechName = montageauftrag.RechName,
                RechVorname = montageauftrag.RechVorname,
                RechZusatz = montageauftrag.RechZusatz,
                RechStrasse = montageauftrag.RechStrasse,
                RechPLZ = montageauftrag.RechPLZ,
                RechOrt = montageauftrag.RechOrt,
                InfoFuerMonteur = montageauftrag.InfoFuerMonteur,
            };

            _ctx.MontJourn.Add(newMontjourn);
            await _ctx.SaveChangesAsync();
            // The id is read after SaveChangesAsync so the key assigned on insert is present.
            int headerId = newMontjourn.MontJournId;

            // The logbook entry needs the saved header id, so it follows the save.
            await _mobilerMonteurLogbuchService.AddEintragAsync(headerId, LogbuchStatus.AuftragAngelegt);

            // For example, input Wartungsauftrag is stored as Regieauftrag and logged, while its
            // appointment was still built with the Wartungsauftrag type and number mapping.
            if (montageauftrag.Vorgangsart != newMontjourn.Vorgangsart)
            {
                _logger.LogWarning("Montageauftrag mit ID {headerId} angelegt: Übergebene Vorgangsart von '{montageauftrag.Vorgangsart}' auf '{ newMontjourn.Vorgangsart}' geändert.", headerId, montageauftrag.Vorgangsart, newMontjourn.Vorgangsart);
            }

            return headerId;
        }

        /// <summary>
        /// Builds the appointment from the order data, saves it through the appointment service,
        /// then adds the current user as an employee participant, and returns the new appointment
        /// id.
        /// </summary>
        private async Task<int> AddTerminAsync(DtoMontageauftrag montageauftrag)
        {
            _logger.LogTrace("{Method} ({montageauftrag})", nameof(AddTerminAsync), montageauftrag);
            string vorgangsnr;
            string wartTerminNr;
            // For a maintenance order the numbers shift: the maintenance system number becomes the
            // appointment's Vorgangsnr and the order's Vorgangsnr becomes WartTerminNr. For
            // example WartungsanlagenNr "A1" and Vorgangsnr "W7" give Vorgangsnr "A1",
            // WartTerminNr "W7". Other types keep Vorgangsnr and get an empty WartTerminNr.
            if (montageauftrag.Vorgangsart == Vorgangsart.Wartungsauftrag)
            {
                vorgangsnr = montageauftrag.WartungsanlagenNr;
                wartTerminNr = montageauftrag.Vorgangsnr;
            }
            else
            {
                vorgangsnr = montageauftrag.Vorgangsnr;
                wartTerminNr = "";
            }

            DtoTermin newTermin = new DtoTermin
            {
                TerminVon = montageauftrag.TerminVon,
                TerminBis = montageauftrag.TerminBis,
                Vorgangsnr = vorgangsnr,
                Betreff = montageauftrag.Betreff,
                Adresse = montageauftrag.AuftraggeberAdresse,
                WartTerminNr = wartTerminNr,
                TypId = montageauftrag.Vorgangsart.ToTypId()
            };
            int terminId = await _terminService.AddTerminMfrConnectAsync(newTermin);
            DtoTerminTeilnehmer teilnehmer = new DtoTerminTeilnehmer
            {
                TerminId = terminId,
                PersArt = Persart.Mitarbeiter,
                PersNr = _benutzerContext.Personalnummer.ToString()
            };
            await _terminService.AddTeilnehmerAsync(teilnehmer);
            return terminId;
        }

        /// <summary>
        /// Returns the PosKey of the inserted row. The number lookup uses the order number, while
        /// the insert links the row to the header by montageauftragId, so both must refer to the
        /// same order.
        /// </summary>
        public async Task<string> AddMontageauftragsPositionAsync(int montageauftragId, string montageauftragsNummer,
            DtoMontageauftragPosition position)
        {
            _logger.LogTrace("{Method} ({montageauftragId}, {montageauftragsNummer}, {position})", nameof(AddMontageauftragsPositionAsync), montageauftragId, montageauftragsNummer,
                position);
            // A null or empty title is replaced by the last title used on this order, and the DTO
            // is changed in place, so the caller sees the resolved title.
            if (string.IsNullOrEmpty(position.Titel))
            {
                position.Titel = await _montageauftragPositionService.LoadLastTitelForMontageauftragAsync(montageauftragsNummer);
            }

            var lastPosNummer = await LoadLastPosNummerForMontageauftragAsync(montageauftragsNummer, position.Titel);
            // lastPosNummer is null when the title has no positions yet; the helper derives the
            // next number from it.
            var neuePosNr = _positionHelper.GetNextPositionsNummer(lastPosNummer);

            var poskey = await InsertPositionAsync(montageauftragId, montageauftragsNummer, position, neuePosNr);

            return poskey;
        }

        /// <summary>
        /// Maps the DTO onto a new position row, saves it and returns the key created by the
        /// position helper.
        /// </summary>
        private async Task<string> InsertPositionAsync(int montageauftragId, string montageauftragsNummer,
            DtoMontageauftragPosition position, string neuePosNr)
        {
            _logger.LogTrace("{Method} ({montageauftragId}, {montageauftragsNummer}, {position})", nameof(InsertPositionAsync), montageauftragId, montageauftragsNummer,
                position);
            // The key combines title, new number and order number; the third argument is passed as
            // null.
            var neuerPoskey = _positionHelper.CreateNewPoskey(position.Titel, neuePosNr, null, montageauftragsNummer);

            var newMontjournPosition = new MontJournPosPosition
            {
                MontJournId = montageauftragId,
                PosKey = neuerPoskey,
                PosNr = neuePosNr ?? "",
                PosTitel = position.Titel,
                PosArtNr = position.ArtNr,
                PosEinh = position.Einheit,
                PosEP = (double)position.Einzelpreis,
                PosGP = (double)(position.Einzelpreis * position.Menge),
                PosMatM = (double)position.Materialanteil,
                PosMat = (double)position.Materialanteil,
                PosNMat = (double)position.MaterialanteilNetto,
                PosMenge = (double)position.Menge,
                PosVK1 = (double)position.Verkaufspreis1,
                PosVK2 = (double)position.Verkaufspreis2,
                PosVK3 = (double)position.Verkaufspreis3,
                PosDatErfas = DateTime.Now,
                PosVonErfas = _benutzerContext.Anmeldekuerzel,
                PosProj = montageauftragsNummer,
                PositionKennzeichen = PosPositionKennzeichen.Standardposition,
                PosText1 = position.Kurztext1,
                PosText2 = position.Kurztext2,
                PosLText = position.Langtext
            };

            // The row is a MontJournPosPosition added through the MontJournPos set.
            _ctx.MontJournPos.Add(newMontjournPosition);
            await _ctx.SaveChangesAsync();
            return newMontjournPosition.PosKey;
        }

        /// <summary>
        /// Removes the position with the given key; returns false when none matches.
        /// </summary>
        public async Task<bool> DeleteMontageauftragpositionAsync(string poskey)
        {
            _logger.LogTrace("{Method} ({poskey})", nameof(DeleteMontageauftragpositionAsync), poskey);
            MontJournPos? dataToDelete = _ctx.MontJournPos.FirstOrDefault(x => x.PosKey == poskey);

            if (dataToDelete != null)
            {
                _ctx.MontJournPos.Remove(dataToDelete);
                await _ctx.SaveChangesAsync();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Positions are matched by PosProj, which holds the order number, and by title. PosNr is
        /// text, so descending order picks the highest number in text order; the result is null
        /// when nothing matches.
        /// </summary>
        private Task<string?> LoadLastPosNummerForMontageauftragAsync(string montageauftragsNummer, string titel)
        {
            return _ctx.MontJournPos.Where(m => m.PosProj == montageauftragsNummer)
                .Where(m => m.PosTitel == titel)
                .OrderByDescending(m => m.PosNr)
                .Select(m => m.PosNr)
                .FirstOrDefaultAsync();
        }
    }
}
