/*
 * Checks a batch of incoming time entries against the database and the time-tracking settings, and
 * splits them into entries to save and error results. ValidateZeitmeldungenAsync drives the flow.
 * It first normalizes the job numbers, then lets MapSonstigeZuVorgangAsync give a job type to
 * entries that lack one. After that it collects lists of invalid personnel numbers, activity keys,
 * wage types, projects, Regie and Wartung jobs and closed days. An entry hit by any of these lists
 * is left out of the save list and reported through SetReturnErrorsForInvalideZeitmeldungen.
 * Entries are changed in place, so callers see the normalized numbers and mapped types on the
 * objects they passed in.
 */
using System.Linq;
using Alvedor.Api.Model;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Enums.Zeiterfassung;
using Microsoft.EntityFrameworkCore;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Model.Values.Zeiterfassung;
using Alvedor.Api.Model.Entities.Personal;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Zeiterfassung
{
	/// <summary>
	/// Holds no state between calls beyond its injected services, so every validation reads the
	/// current database rows and settings.
	/// </summary>
	internal class ZeiterfassungValidationService : IZeiterfassungValidationService
	{
		private readonly ILogger<ZeiterfassungService> _logger;
		private readonly IAlvedorContext _ctx;
		private readonly IZeiterfassungEinstellungService _zeiterfassungEinstellungService;
		private readonly IZeiterfassungWartungService _zeiterfassungWartungService;

		/// <summary>
		/// Activity key that GetUngueltigeTaetigkeitSchluesselAsync always counts as valid, even
		/// though it is not looked up in the Taetigkeiten table.
		/// </summary>
		private const int TageszeitTaetigkeitsschluessel = -99;

		public ZeiterfassungValidationService(ILogger<ZeiterfassungService> logger, IAlvedorContext ctx, IZeiterfassungEinstellungService zeiterfassungEinstellungService, IZeiterfassungWartungService zeiterfassungWartungService)
		{
			_logger = logger;
			_ctx = ctx;
			_zeiterfassungEinstellungService = zeiterfassungEinstellungService;
			_zeiterfassungWartungService = zeiterfassungWartungService;
		}

		public async Task<(DtoZeiterfassungResults, List<DtoZeitmeldung>)> ValidateZeitmeldungenAsync(IList<DtoZeitmeldung> zeitmeldungen)
		{
			// The list copy holds the same entry objects, so trimming and upper-casing here change
			// the caller's entries. This must run before mapping and the Contains checks, because
			// those compare against upper-case values.
			zeitmeldungen.ToList().ForEach(z =>
			{
				if(!string.IsNullOrEmpty(z.Vorgangsnummer)){
					z.Vorgangsnummer = z.Vorgangsnummer.ToUpper().Trim();
				}
			});
			// Mapping has to happen before the per-type job lists are built, because it can change
			// both Vorgangsart and Vorgangsnummer of an entry.
			zeitmeldungen = await MapSonstigeZuVorgangAsync(zeitmeldungen);
			// Entries flagged as group participants are left out of the personnel check and the
			// closed-day lookup. Duplicates stay in this list.
			var persNrs = zeitmeldungen.Where(z => !z.Gruppenteilnehmer).Select(z => z.PersonalNr).ToList();
			var invalideOjects = await ValidateSharedPropertiesAsync(zeitmeldungen.ToList(), persNrs);

			var einstellungen = await _zeiterfassungEinstellungService.LoadEinstellungenAsync();
			// Job status checks only run when at least one of the two booking permissions is off.
			// With both allowed, any existing or unknown job number passes here.
			if (!einstellungen.Grunddaten.BuchungAufAbgeschlosseneAuftraege || !einstellungen.Grunddaten.BuchungAufNochNichtEingegangeAuftraege)
			{
				var alleprojekte = zeitmeldungen.Where(z => z.Vorgangsart == ArbeitszeitVorgangsart.Projekt && z.Vorgangsnummer != null).Select(z => z.Vorgangsnummer).ToList();
				invalideOjects.UngueltigeProjekte = (await GetUngueltigeProjekteAsync(alleprojekte, einstellungen.Grunddaten.BuchungAufNochNichtEingegangeAuftraege, einstellungen.Grunddaten.BuchungAufAbgeschlosseneAuftraege)).ToList();

				var regieAuftraege = zeitmeldungen.Where(z => z.Vorgangsart == ArbeitszeitVorgangsart.Regie && z.Vorgangsnummer != null).Select(z => z.Vorgangsnummer).ToList();
				invalideOjects.UngueltigeRegieauftraege = (await GetUngueltigeRegieAuftraegeAsync(regieAuftraege, einstellungen.Grunddaten.BuchungAufNochNichtEingegangeAuftraege, einstellungen.Grunddaten.BuchungAufAbgeschlosseneAuftraege)).ToList();

				var wartungsauftraege = zeitmeldungen.Where(z => z.Vorgangsart == ArbeitszeitVorgangsart.Wartung && z.Vorgangsnummer != null).Select(z => z.Vorgangsnummer).ToList();
				invalideOjects.UngueltigeWartungsauftraege = (await _zeiterfassungWartungService.GetUngueltigeWartungsAuftraegeAsync(wartungsauftraege, buchungAufAbgeschlossene: einstellungen.Grunddaten.BuchungAufAbgeschlosseneAuftraege, buchungAufNochNichtEingegangene: einstellungen.Grunddaten.BuchungAufNochNichtEingegangeAuftraege)).ToList();
			}

			var bereitsAbgeschlosseneTageProPersNr = await GetAbgeschlosseneTageProPersNrAsync(persNrs);
			// Runs regardless of the job-status settings. It returns the wage-type ids that belong
			// to a forbidden category (holiday, sickness, school), not ids that are missing from
			// the table.
			invalideOjects.UngueltigeFesteLohnarten = (await GetUngueltigeFesteLohnartenAsync(einstellungen.Grunddaten.BuchungAufLohnartUrlaub, einstellungen.Grunddaten.BuchungAufLohnartKrank, einstellungen.Grunddaten.BuchungAufLohnartSchule)).ToList();
			invalideOjects.UngueltigeTageProPersonalAbgeschlossen = await GetUngueltigeTageProPersonalAbgeschlossenAsync(zeitmeldungen, bereitsAbgeschlosseneTageProPersNr);

			// The job lists are upper-cased so they match the normalized Vorgangsnummer values in
			// the filter below.
			invalideOjects.UngueltigeProjekte = invalideOjects.UngueltigeProjekte.ToList().ConvertAll(d => d.ToUpper());
			invalideOjects.UngueltigeRegieauftraege = invalideOjects.UngueltigeRegieauftraege.ToList().ConvertAll(d => d.ToUpper());
			invalideOjects.UngueltigeWartungsauftraege = invalideOjects.UngueltigeWartungsauftraege.ToList().ConvertAll(d => d.ToUpper());

			// Entries with no job number are compared as an empty string, so they only match if an
			// empty number was reported as invalid.
			var ungueltigeZeitmeldungen = zeitmeldungen.Where(t => invalideOjects.UngueltigePersonalNummern.Contains(t.PersonalNr)
				|| invalideOjects.UngueltigeTaetigkeiten.Contains(t.TaetigkeitSchluessel)
				|| invalideOjects.UngueltigeProjekte.Contains(t.Vorgangsnummer ?? String.Empty)
				|| invalideOjects.UngueltigeRegieauftraege.Contains(t.Vorgangsnummer ?? String.Empty)
				|| invalideOjects.UngueltigeWartungsauftraege.Contains(t.Vorgangsnummer ?? String.Empty)
				|| invalideOjects.UngueltigeLohnarten.Contains(t.Lohnart)
				|| invalideOjects.UngueltigeFesteLohnarten.Contains(t.Lohnart)
				)
				.Concat(invalideOjects.UngueltigeTageProPersonalAbgeschlossen)
				.ToList();

			// Uses the DTO's own equality to drop invalid entries. Sorting by personnel number and
			// then date gives callers a stable save order.
			var zeitmeldungenToSave = zeitmeldungen
				.Except(ungueltigeZeitmeldungen)
				.Except(invalideOjects.UngueltigeTageProPersonalAbgeschlossen)
				.OrderBy(z => z.PersonalNr)
				.ThenBy(z => z.Datum)
				.ToList();

			return new(SetReturnErrorsForInvalideZeitmeldungen(ungueltigeZeitmeldungen,invalideOjects), zeitmeldungenToSave);
		}


		/// <summary>
		/// Builds one error per entry in a fixed priority order: personnel number, activity key,
		/// wage type, fixed wage type, job, assembly order number, assembly order type, closed day.
		/// Most branches end with continue, so only the earliest matching reason is reported for an
		/// entry.
		/// </summary>
		public DtoZeiterfassungResults SetReturnErrorsForInvalideZeitmeldungen(
			List<DtoZeitmeldung> ungueltigeZeitmeldungen
			, DtoZeiterfassungInvalidateObjects invalideObjects)
		{
			var result = new DtoZeiterfassungResults();

			foreach (var zeitmeldung in ungueltigeZeitmeldungen)
			{
				var error = new DtoZeiterfassungResultError { ClientId = zeitmeldung.ClientId, PersonalNr = zeitmeldung.PersonalNr };
				if (invalideObjects.UngueltigePersonalNummern.Contains(zeitmeldung.PersonalNr))
				{
					error.Error = Fehlernummer.PersNrNichtExistent;
					result.Error.Add(error);
					continue;
				}
				if (invalideObjects.UngueltigeTaetigkeiten.Contains(zeitmeldung.TaetigkeitSchluessel))
				{
					error.Error = Fehlernummer.TaetigkeitSchluesselNichtExistent;
					result.Error.Add(error);
					continue;
				}
				if (invalideObjects.UngueltigeLohnarten.Contains(zeitmeldung.Lohnart))
				{
					error.Error = Fehlernummer.LohnArtNichtExistent;
					result.Error.Add(error);
					continue;
				}
				if (invalideObjects.UngueltigeFesteLohnarten.Contains(zeitmeldung.Lohnart))
				{
					error.Error = Fehlernummer.UngueltigeFesteLohnart;
					result.Error.Add(error);
					continue;
				}
				// The null check avoids Contains lookups with a null job number. One error code
				// covers all three job kinds.
				if (zeitmeldung.Vorgangsnummer != null && (
					invalideObjects.UngueltigeProjekte.Contains(zeitmeldung.Vorgangsnummer) ||
					invalideObjects.UngueltigeRegieauftraege.Contains(zeitmeldung.Vorgangsnummer) ||
					invalideObjects.UngueltigeWartungsauftraege.Contains(zeitmeldung.Vorgangsnummer)))
				{
					error.Error = Fehlernummer.UngueltigerVorgang;
					result.Error.Add(error);
					continue;
				}
				if (invalideObjects.UngueltigeClientIdsFromMontageauftragNummer.Contains(zeitmeldung.ClientId))
				{
					error.Error = Fehlernummer.UngueltigeMontageauftragsId;
					result.Error.Add(error);
					continue;
				}
				if (invalideObjects.UngueltigeClientIdsFromMontageauftragArt.Contains(zeitmeldung.ClientId))
				{
					error.Error = Fehlernummer.UngueltigeMontageauftragsVorgangsart;
					result.Error.Add(error);
				}
				if (invalideObjects.UngueltigeTageProPersonalAbgeschlossen.Contains(zeitmeldung))
				{
					error.Error = Fehlernummer.TagAbgeschlossen;
					result.Error.Add(error);
					continue;
				}


			}
			return result;
		}

		/// <summary>
		/// Validiert Eigenschaften, die für mehrere Vorgangsarten in gleicher Art geprüft werden.
		/// </summary>
		public async Task<DtoZeiterfassungInvalidateObjects> ValidateSharedPropertiesAsync(List<DtoZeitmeldung> zeitmeldungen
			, IEnumerable<int> personalnummern)
		{
			//validate PersonalNr
			var invalideOjects = new DtoZeiterfassungInvalidateObjects();
			// Only the given personnel numbers are checked, which excludes group participants when
			// called from ValidateZeitmeldungenAsync.
			invalideOjects.UngueltigePersonalNummern = (await GetUngueltigePersNrsAsync(personalnummern)).ToList();

			//validate Taetigkeitsschluessel
			var persGrpIds = zeitmeldungen.Select(z => z.TaetigkeitSchluessel).ToList();
			invalideOjects.UngueltigeTaetigkeiten = (await GetUngueltigeTaetigkeitSchluesselAsync(persGrpIds)).ToList();

			var lohnartIds = zeitmeldungen.Select(z => z.Lohnart).ToArray();
			invalideOjects.UngueltigeLohnarten = (await GetUngueltigeLohnartenAsync(lohnartIds.ToList())).ToList();

			return invalideOjects;
		}

		/// <summary>
		/// Groups entries by personnel number and then by exact Datum value. If any entry in a
		/// group falls on or before the person's last closed day (date part only), the whole group
		/// is rejected. Example: last closed day is the 10th; entries on the 10th are rejected,
		/// entries on the 11th pass. People missing from the dictionary have no closed days.
		/// Everything runs in memory, so the result is wrapped with Task.FromResult.
		/// </summary>
		public Task<IList<DtoZeitmeldung>> GetUngueltigeTageProPersonalAbgeschlossenAsync(IList<DtoZeitmeldung> zeitmeldungen
			, Dictionary<int, DateTime> bereitsAbgeschlosseneTageProPersNr)
		{
			IList<DtoZeitmeldung> ungueltigeTageProPersonalAbgeschlossen = new List<DtoZeitmeldung>();

			var zeitmeldungenGroupByPersNr = zeitmeldungen.GroupBy(z => z.PersonalNr).ToList();
			foreach (var sortetZeitmeldungenGroupByPersNrAndDate in zeitmeldungenGroupByPersNr)
			{
				var zeitmeldungenGroupByPersNrAndDate = sortetZeitmeldungenGroupByPersNrAndDate.GroupBy(z => z.Datum);
				foreach (var sortetZeitmeldungenGroupedByDate in zeitmeldungenGroupByPersNrAndDate)
				{
					if (bereitsAbgeschlosseneTageProPersNr.Any() && bereitsAbgeschlosseneTageProPersNr.Any(z => z.Key == sortetZeitmeldungenGroupedByDate.Select(u => u.PersonalNr).First()))
					{
						// Indexing by PersonalNr cannot miss here, because the check above
						// confirmed that the group's personnel number is a key.
						if (sortetZeitmeldungenGroupedByDate.Any(z =>z.Datum.Date <= bereitsAbgeschlosseneTageProPersNr[z.PersonalNr].Date))
						{
							sortetZeitmeldungenGroupedByDate.ToList().ForEach(x => ungueltigeTageProPersonalAbgeschlossen.Add(x));
							continue;
						}
					}
				}
			}

			return Task.FromResult(ungueltigeTageProPersonalAbgeschlossen);
		}

		/// <summary>
		/// Returns requested numbers that are not active personnel. Except also removes duplicates.
		/// Example: input [5, 7, 5], active [5] gives [7].
		/// </summary>
		public async Task<IEnumerable<int>> GetUngueltigePersNrsAsync(IEnumerable<int> persNrs)
		{
			_logger.LogTrace("{Method} ({persNrs}))", nameof(GetUngueltigePersNrsAsync), persNrs);

			var validePersNrs = await _ctx.Personal
				.WhereAktivesPersonal()
				.Where(e => persNrs.Contains(e.PersonalNr))
				.Select(e => e.PersonalNr)
				.ToListAsync();
			return persNrs.Except(validePersNrs);
		}

		/// <summary>
		/// Same pattern as the personnel check. Any id not found in LohnArten is returned once,
		/// whatever its category.
		/// </summary>
		public async Task<IEnumerable<int>> GetUngueltigeLohnartenAsync(IEnumerable<int> lohnartIds)
		{
			_logger.LogTrace("{Method} ({lohnartIds}))", nameof(GetUngueltigeLohnartenAsync), lohnartIds);

			var validLohnarten = await _ctx.LohnArten
				.Where(e => lohnartIds.Contains(e.LohnArt))
				.Select(e => e.LohnArt)
				.Distinct()
				.ToListAsync();
			return lohnartIds.Except(validLohnarten);
		}

		/// <summary>
		/// Looks up the keys in the Taetigkeiten table and then adds the constant key as valid.
		/// Example: input [3, -99, 8] with only 3 in the table gives valid [3, -99] and returns
		/// [8].
		/// </summary>
		public async Task<IEnumerable<int>> GetUngueltigeTaetigkeitSchluesselAsync(IEnumerable<int> taetigkeitIds)
		{
			_logger.LogTrace("{Method} ({taetigkeitIds}))", nameof(GetUngueltigeTaetigkeitSchluesselAsync), taetigkeitIds);

			var validTaetigkeiten = await _ctx.Taetigkeiten
				.Where(e => taetigkeitIds.Contains(e.Id))
				.Select(e => e.Id)
				.Distinct()
				.ToListAsync();

			validTaetigkeiten.Add(TageszeitTaetigkeitsschluessel);
			return taetigkeitIds.Except(validTaetigkeiten);
		}

		/// <summary>
		/// For entries typed Sonstiges or untyped that carry a job number, it tries Regie by
		/// ProjNr, then Projekt by ProjNr, then the Wartung service, then the assembly journal by
		/// Montageauftragsnummer. The first match sets the type and address and ends the search for
		/// that entry. Each entry runs its own sequential queries.
		/// </summary>
		public async Task<IList<DtoZeitmeldung>> MapSonstigeZuVorgangAsync(IList<DtoZeitmeldung> zeitmeldungen)
		{
			var sonstigeZeitmeldungenMitVorgangsnummer = zeitmeldungen.Where(z => (z.Vorgangsart == ArbeitszeitVorgangsart.Sonstiges && !string.IsNullOrEmpty(z.Vorgangsnummer))
				|| (z.Vorgangsart == null && !string.IsNullOrEmpty(z.Vorgangsnummer))).ToList();
			foreach (var sonstigeZeitmeldungMitVorgangsnummer in sonstigeZeitmeldungenMitVorgangsnummer)
			{
				// The address is cleared first, so an entry that matches nothing is left with no
				// address and its original type.
				sonstigeZeitmeldungMitVorgangsnummer.AdrNrGes = null;

				// A Regie match is taken only when its BauHrAdr is not null, so a Regie row with
				// no address falls through to the next lookup.
				var adrNrGesRegieAuftrag = await _ctx.Regie.Where(r => r.ProjNr == sonstigeZeitmeldungMitVorgangsnummer.Vorgangsnummer).Select(r => r.BauHrAdr).FirstOrDefaultAsync();
				if (adrNrGesRegieAuftrag != null)
				{
					sonstigeZeitmeldungMitVorgangsnummer.Vorgangsart = ArbeitszeitVorgangsart.Regie;
					sonstigeZeitmeldungMitVorgangsnummer.AdrNrGes = adrNrGesRegieAuftrag;
					continue;
				}

				var adrNrGesProjektAuftrag = await _ctx.Projekt.Where(r => r.ProjNr == sonstigeZeitmeldungMitVorgangsnummer.Vorgangsnummer).Select(r => r.ProjAdr).FirstOrDefaultAsync();
				if (adrNrGesProjektAuftrag != null)
				{
					sonstigeZeitmeldungMitVorgangsnummer.Vorgangsart = ArbeitszeitVorgangsart.Projekt;
					sonstigeZeitmeldungMitVorgangsnummer.AdrNrGes = adrNrGesProjektAuftrag;
					continue;
				}

				var adrNrGesWartungsAuftrag = await _zeiterfassungWartungService.GetWartungAuftragZuVorgangsnummer(sonstigeZeitmeldungMitVorgangsnummer);
				if (adrNrGesWartungsAuftrag != null)
				{
					sonstigeZeitmeldungMitVorgangsnummer.Vorgangsart = ArbeitszeitVorgangsart.Wartung;
					sonstigeZeitmeldungMitVorgangsnummer.AdrNrGes = adrNrGesWartungsAuftrag.Value.Item2;
					continue;
				}

				// An assembly order match replaces the entered number with the journal's
				// VorgangsNr. Later checks then validate that job number, not the assembly order
				// number.
				var montageauftrag = await _ctx.MontJourn.Where(e => e.Montageauftragsnummer == sonstigeZeitmeldungMitVorgangsnummer.Vorgangsnummer).Select(m => new { m.VorgangsNr, m.Vorgangsart, m.AdrNrGes }).FirstOrDefaultAsync();
				if (montageauftrag != null)
				{
					switch (montageauftrag.Vorgangsart)
					{
						case Vorgangsart.Regie:
							sonstigeZeitmeldungMitVorgangsnummer.Vorgangsart = ArbeitszeitVorgangsart.Regie;
							sonstigeZeitmeldungMitVorgangsnummer.Vorgangsnummer = montageauftrag.VorgangsNr;
							sonstigeZeitmeldungMitVorgangsnummer.AdrNrGes = montageauftrag.AdrNrGes;
							break;
						case Vorgangsart.Projekt:
							sonstigeZeitmeldungMitVorgangsnummer.Vorgangsart = ArbeitszeitVorgangsart.Projekt;
							sonstigeZeitmeldungMitVorgangsnummer.Vorgangsnummer = montageauftrag.VorgangsNr;
							sonstigeZeitmeldungMitVorgangsnummer.AdrNrGes = montageauftrag.AdrNrGes;
							break;
						case Vorgangsart.Wartung:
							sonstigeZeitmeldungMitVorgangsnummer.Vorgangsart = ArbeitszeitVorgangsart.Wartung;
							sonstigeZeitmeldungMitVorgangsnummer.Vorgangsnummer = montageauftrag.VorgangsNr;
							sonstigeZeitmeldungMitVorgangsnummer.AdrNrGes = montageauftrag.AdrNrGes;
							break;
						// Journal types other than Regie, Projekt and Wartung leave the entry's
						// type unchanged, but its address stays cleared.
						default:
							continue;
					}
				}
			}
			// The same list instance is returned, now holding the mutated entries.
			return zeitmeldungen;
		}

		/// <summary>
		/// For each requested person, returns the latest date booked in hour records that came from
		/// time-tracking orders or from the Mpa app. Records without a date or personnel number are
		/// skipped, as are records whose wage type is processed as Wartung or Regie. A person with
		/// no such record has no dictionary entry.
		/// </summary>
		public Task<Dictionary<int, DateTime>> GetAbgeschlosseneTageProPersNrAsync(IEnumerable<int> persNrs)
		{
			return _ctx.MontJournMonteureStunden
				.Where(e => e.MontJourn.MontageauftragsArt == Auftragsart.Zeiterfassung || e.AusZeitApp == ZeitAppHerkunft.Mpa)
				.Where(e => e.Datum.HasValue)
				.Where(e => e.PersNr.HasValue)
				.Where(e => persNrs.Contains(e.PersNr.Value))
				.Where(p => p.Lohnart.VerarbMerker != VerarbeitungsMerker.Wartung && p.Lohnart.VerarbMerker != VerarbeitungsMerker.Regie)
				.GroupBy(e => e.PersNr.Value)
				.Select(e => new { PersonalNr = e.Key, Datum = e.Max(t => t.Datum.Value) })
				.ToDictionaryAsync(k => k.PersonalNr, k => k.Datum);
		}

		/// <summary>
		/// The caller passes upper-cased numbers, and valid ones are upper-cased in the query, so
		/// Except compares like with like. Numbers not in the table are always returned as invalid.
		/// The first branch forbids closed jobs and all pre-order statuses, the second only closed
		/// jobs, and the third only pre-order statuses.
		/// </summary>
		public async Task<IEnumerable<string>> GetUngueltigeProjekteAsync(List<string> alleprojekte, bool buchungAufNochNichtEingegangene, bool buchungAufAbgeschlossene)
		{
			var validProjekte = new List<string>();
			if (!buchungAufAbgeschlossene && !buchungAufNochNichtEingegangene)
			{
				validProjekte = await _ctx.Projekt
					.Where(p => p.AuftragStatus != ProjektHauptstatus.AuftragsAbgeschlossen)
					.Where(p => p.AuftragStatus != ProjektHauptstatus.NochNichtEingegangen)
					.Where(p => p.AuftragStatus != ProjektHauptstatus.Planung)
					.Where(p => p.AuftragStatus != ProjektHauptstatus.Interessent)
					.Where(p => p.AuftragStatus != ProjektHauptstatus.Angebot)
					.Where(p => alleprojekte.Contains(p.ProjNr))
					.Select(p => p.ProjNr.ToUpper())
					.ToListAsync();
			}
			else if (!buchungAufAbgeschlossene)
			{
				validProjekte = await _ctx.Projekt
					.Where(p => p.AuftragStatus != ProjektHauptstatus.AuftragsAbgeschlossen)
					.Where(p => alleprojekte.Contains(p.ProjNr))
					.Select(p => p.ProjNr.ToUpper())
					.ToListAsync();
			}
			else
			{
				validProjekte = await _ctx.Projekt
					.Where(p => p.AuftragStatus != ProjektHauptstatus.NochNichtEingegangen)
					.Where(p => p.AuftragStatus != ProjektHauptstatus.Planung)
					.Where(p => p.AuftragStatus != ProjektHauptstatus.Interessent)
					.Where(p => p.AuftragStatus != ProjektHauptstatus.Angebot)
					.Where(p => alleprojekte.Contains(p.ProjNr))
					.Select(p => p.ProjNr.ToUpper())
					.ToListAsync();
			}

			// Except also collapses repeated project numbers into a single invalid entry.
			return alleprojekte.Except(validProjekte);
		}

		/// <summary>
		/// Mirrors GetUngueltigeProjekteAsync using Regie statuses: when both permissions are off,
		/// Abgeschlossen, Abgerechnet and Festgeschrieben are excluded. With only closed bookings
		/// forbidden, just Abgeschlossen is excluded. Otherwise Abgerechnet and Festgeschrieben are
		/// excluded. Unknown numbers are returned as invalid.
		/// </summary>
		public async Task<IEnumerable<string>> GetUngueltigeRegieAuftraegeAsync(List<string> regieAuftraege, bool buchungAufNochNichtEingegangene, bool buchungAufAbgeschlossene)
		{
			var validRegieAuftraege = new List<string>();
			if (!buchungAufAbgeschlossene && !buchungAufNochNichtEingegangene)
			{
				validRegieAuftraege = await _ctx.Regie
					.Where(r => r.AuftragStatus != RegieHauptStatus.Abgeschlossen)
					.Where(r => r.AuftragStatus != RegieHauptStatus.Abgerechnet)
					.Where(r => r.AuftragStatus != RegieHauptStatus.Festgeschrieben)
					.Where(r => regieAuftraege.Contains(r.ProjNr))
					.Select(r => r.ProjNr)
					.ToListAsync();
			}
			else if (!buchungAufAbgeschlossene)
			{
				validRegieAuftraege = await _ctx.Regie
					.Where(r => r.AuftragStatus != RegieHauptStatus.Abgeschlossen)
					.Where(r => regieAuftraege.Contains(r.ProjNr))
					.Select(r => r.ProjNr)
					.ToListAsync();
			}
			else
			{
				validRegieAuftraege = await _ctx.Regie
					.Where(r => r.AuftragStatus != RegieHauptStatus.Abgerechnet)
					.Where(r => r.AuftragStatus != RegieHauptStatus.Festgeschrieben)
					.Where(r => regieAuftraege.Contains(r.ProjNr))
					.Select(r => r.ProjNr)
					.ToListAsync();
			}

			return regieAuftraege.Except(validRegieAuftraege);
		}

		/// <summary>
		/// When all three categories are allowed, no query runs and the result is empty. Otherwise
		/// it returns every wage-type id whose processing marker falls in a category that is not
		/// allowed. Example: with only sickness forbidden, only the Krankheit wage types come back.
		/// </summary>
		public async Task<IEnumerable<int>> GetUngueltigeFesteLohnartenAsync(bool urlaubZulaessig, bool krankZulaessig, bool schuleZulaessig)
		{
			var validFesteLohnarten = new List<int>();
			if(!urlaubZulaessig || !krankZulaessig || !schuleZulaessig)
			{
				validFesteLohnarten = await _ctx.LohnArten
				   .Where(e => (!urlaubZulaessig && e.VerarbMerker == VerarbeitungsMerker.Urlaub) ||
						   (!krankZulaessig && e.VerarbMerker == VerarbeitungsMerker.Krankheit) ||
						   (!schuleZulaessig && e.VerarbMerker == VerarbeitungsMerker.Schule))
				   .Select(e => e.LohnArt)
				   .Distinct()
				   .ToListAsync();
			}
			return validFesteLohnarten;
		}
	}
}
