/*
 * Records a delivery note against an existing order as a receipt header with one position per
 * delivered line, and also passes order lookups, order creation and setup data through to the
 * order and settings services. AddLieferscheinAsync first loads the order's positions, then opens
 * a serializable transaction in which AddextRechBelegEingangHeaderAsync saves the header to obtain
 * its generated Id and AddextRechBelegEingangPosAsync saves the positions that reference it. Both
 * private steps match each delivered line to an order position by BestellKey, taking prices,
 * article data and units from the order and only the quantity from the delivery note.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Service.Dto.LieferscheinApp;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Bestellwesen.Contracts;
using Alvedor.Api.Service.Services.LieferscheinApp.Contracts;
using Alvedor.Api.Service.Services.ServiceConsole.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.LieferscheinApp;

/// <inheritdoc />
internal class LieferscheinService : ILieferscheinService
{
	private readonly ILogger<LieferscheinService>	_logger;
	private readonly IBestellungService						_bestellungService;
	private readonly IBestellungEinstellungService _bestellungEinstellungService;
	private readonly IAlvedorContext									_ctx;
	private readonly IBenutzerContext							_benutzerContext;
	private readonly IServiceConsoleDataInterpreterService _serviceConsoleDataInterpreterService;

	/// <summary>
	/// Konstruktor
	/// </summary>
	/// <param name="logger">Logger zur Protokollierung</param>
	/// <param name="bestellungService">Service zum Verwalten von <see cref="Bestellung"/>en</param>
	/// <param name="bestellungEinstellungService">Service zur Verwaltung von <see cref="BestellungEinstellung"/>en</param>
	/// <param name="ctx">DbContext mit allen relevanten Datenbankzugriffenen</param>
	/// <param name="benutzerContext">Kontext des am System angemeldeten Benutzers</param>
	/// <param name="serviceConsoleDataInterpreterService">Service zum Interpretieren der Daten der ServiceConsole</param>
	public LieferscheinService(
		ILogger<LieferscheinService> logger,
		IBestellungService bestellungService,
		IBestellungEinstellungService bestellungEinstellungService,
		IAlvedorContext ctx,
		IBenutzerContext benutzerContext, 
		IServiceConsoleDataInterpreterService serviceConsoleDataInterpreterService)
	{
		_logger = logger;
		_bestellungService = bestellungService;
		_bestellungEinstellungService = bestellungEinstellungService;
		_ctx = ctx;
		_benutzerContext = benutzerContext;
		_serviceConsoleDataInterpreterService = serviceConsoleDataInterpreterService;
	}

	/// <inheritdoc />
	public async Task<DtoLieferscheinAppSetup> GetSetupAsync()
	{
		_logger.LogTrace("{Method} ()", nameof(GetSetupAsync));

		// The settings and the delivery activity type are awaited one after the other, and the
		// service status check below is awaited while the object is being built, so the three
		// lookups never overlap.
		var bestellSettings = await _bestellungEinstellungService.LoadEinstellungenAsync();
		var aktivitaetenArtIdBeiLieferung = await _bestellungEinstellungService.LoadAktivitaetenArtIdBeiLieferungAsync();

		return new DtoLieferscheinAppSetup
		{
			StandardLieferant = bestellSettings.StandardLieferant,
			IsBnNetLieferscheinVerarbeitungServiceAlive = await IsBnNetLieferscheinVerarbeitungServiceAliveAsync(),
			AktivitaetenArtIdBeiLieferung = aktivitaetenArtIdBeiLieferung
		};
	}

	/// <inheritdoc />
	public async Task<bool> IsBnNetLieferscheinVerarbeitungServiceAliveAsync()
	{
		_logger.LogTrace("{Method} ()", nameof(IsBnNetLieferscheinVerarbeitungServiceAliveAsync));

		// The service name string is the key the heartbeat check is looked up by; changing it
		// changes which service is reported.
		return await _serviceConsoleDataInterpreterService.IsHeartbeatingServiceAliveAsync("bnNETLieferscheinVerarbeitungService");
	}

	/// <inheritdoc />
	public Task<IEnumerable<DtoBestellung>> LoadBestellungenAsync(DtoFilterBestellung filter)
	{
		_logger.LogTrace("{Method} ({@filter})", nameof(LoadBestellungenAsync), filter);

		return _bestellungService.LoadBestellungenAsync(filter);
	}

	/// <inheritdoc />
	public Task<IEnumerable<DtoBestellPosition>> LoadBestellPositionenAsync(string bestellnummer)
	{
		_logger.LogTrace("{Method} ({bestellnummer})", nameof(LoadBestellPositionenAsync), bestellnummer);

		return _bestellungService.LoadBestellPostionenAsync(bestellnummer);
	}
	/// <inheritdoc />
	public Task<DtoBestellung> AddBestellungAsync(DtoBestellungAnlegen bestellDaten)
	{
		_logger.LogTrace("{Method} ({@bestellDaten})", nameof(AddBestellungAsync), bestellDaten);

		return _bestellungService.AddVorgangBestellung(bestellDaten);
	}

	/// <inheritdoc />
	public async Task AddLieferscheinAsync(DtoLieferschein lieferscheinDaten)
	{
		try
		{
			_logger.LogTrace("{Method} ({@lieferscheinDaten})", nameof(AddLieferscheinAsync), lieferscheinDaten);

			// Positions are loaded before the transaction is opened, so this read is not covered
			// by the serializable isolation, and ToList gives both private steps the same
			// materialized list to search.
			var bestellpositionen = (await LoadBestellPositionenAsync(lieferscheinDaten.BestellNummer)).ToList();

			// Header and positions are saved by two separate SaveChangesAsync calls; Commit only
			// runs after both have finished, so a failure in the position step leaves the header
			// uncommitted as well.
			using var transaction = _ctx.OpenSerializableTransaction();

			var belegId = await AddextRechBelegEingangHeaderAsync(lieferscheinDaten, bestellpositionen);
			
			await AddextRechBelegEingangPosAsync(belegId, lieferscheinDaten, bestellpositionen);

			transaction.Commit();
		}
		catch (Microsoft.EntityFrameworkCore.DbUpdateException dbUpdateException)
		{
			// Only database update failures are wrapped with the delivery note number; any other
			// exception, such as a null reference from the input, reaches the caller unchanged.
			throw new AlvedorInvalidOperationException($"Der Lieferschein mit der Lieferscheinummer {lieferscheinDaten.LieferscheinNummer} konnten nicht angelegt werden.", dbUpdateException);
		}
	}

	/// <summary>
	/// Builds and saves the receipt header and returns its database-generated Id, which is only
	/// available after SaveChangesAsync.
	/// </summary>
	private async Task<int> AddextRechBelegEingangHeaderAsync(DtoLieferschein lieferscheinDaten, List<DtoBestellPosition> bestellpositionen)
	{
		_logger.LogTrace("{Method} ({@lieferscheinDaten}, {@bestellpositionen})", nameof(AddextRechBelegEingangHeaderAsync), lieferscheinDaten, bestellpositionen);

		// Nettobetrag sums order net price times delivered quantity; a delivered line whose
		// BestellKey has no order position yields null and is skipped by Sum. Example: price 10
		// and quantity 3 plus price 2 and quantity 5 gives 40, so Betrag is 40 × 1.19 = 47.6.
		var lieferung = new ExtRechBelegeingang
		{
			AdrKuerzel = lieferscheinDaten.LieferadresseKuerzel,
			Belegdatum = lieferscheinDaten.Lieferscheindatum,
			Leistungsdatum = lieferscheinDaten.LieferTermin,
			Infos = lieferscheinDaten.VorgangsNummer,

			Eingangsdatum = DateTime.Now,
			Erfasstdatum = DateTime.Now,

			Erfasstuser = _benutzerContext.Anmeldekuerzel,
			Sammelrechnung = "F",
			Gutschrift = 1,
			Ediformat = 2,
			Status = -2,
			ArchivFilesRevisionId = -1,
			WaehrungCode = "EUR",
			Nettobetrag = (double?)(lieferscheinDaten.LieferPositionen.Sum(l => bestellpositionen.FirstOrDefault(b => b.BestellKey == l.BestellKey)?.Nettopreis * l.LieferMenge)),
			Betrag = (double?)lieferscheinDaten.LieferPositionen.Sum(l => bestellpositionen.FirstOrDefault(b => b.BestellKey == l.BestellKey)?.Nettopreis * l.LieferMenge) * 1.19,
		};

		await _ctx.ExtRechBelegeingang.AddAsync(lieferung);
		await _ctx.SaveChangesAsync();

		return lieferung.Id;
	}

	/// <summary>
	/// Builds one position per delivered line, in the delivery note's order, numbered from 1, and
	/// saves all of them in a single SaveChangesAsync call.
	/// </summary>
	private async Task AddextRechBelegEingangPosAsync(int belegId, DtoLieferschein lieferscheinDaten, List<DtoBestellPosition> bestellpositionen)
	{
		_logger.LogTrace("{Method} ({belegId}, {@lieferscheinDaten}, {@bestellpositionen})", nameof(AddextRechBelegEingangPosAsync), belegId, lieferscheinDaten, bestellpositionen);

		var bestellungPos = new List<ExtRechBelegeingangPos>();
		var posNr = 1;

		foreach (var dtoLieferPosition in lieferscheinDaten.LieferPositionen)
		{
			// With no matching order position, every order-derived field below becomes null, while
			// the quantity, BestellKey and delivery note data are still written.
			var bestellPosition = bestellpositionen.FirstOrDefault(b => b.BestellKey == dtoLieferPosition.BestellKey);

			var bestellung = new ExtRechBelegeingangPos
			{
				BelegId = belegId,
				PosNr = posNr,
				Bestellnr = lieferscheinDaten.BestellNummer,
				Lieferscheinnummer = lieferscheinDaten.LieferscheinNummer,
				Lieferscheindatum = lieferscheinDaten.Lieferscheindatum,

				Artikelnummer = bestellPosition?.Artikelnummer,
				Name1 = bestellPosition?.Kurztext1,
				Name2 = bestellPosition?.Kurztext2,
				Menge = (double?)dtoLieferPosition.LieferMenge,
				Einzelpreis = (double?)bestellPosition?.Nettopreis,
				Nettopositionswert = (double?)(bestellPosition?.Nettopreis * dtoLieferPosition.LieferMenge),
				ME = bestellPosition?.Einheit,
				PE = (double?)bestellPosition?.Preiseinheit,
				Status = 0,
				BestKey = dtoLieferPosition.BestellKey,
				
			};

			bestellungPos.Add(bestellung);
			posNr++;
		}

		await _ctx.ExtRechBelegeingangPos.AddRangeAsync(bestellungPos);
		await _ctx.SaveChangesAsync();
	}
}
