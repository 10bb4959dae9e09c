/*
 * Reads and creates Bestellung records through the EF Core context, and checks the caller's
 * Bestellungen right at the start of each public method. Listing builds an optional filter
 * expression and queries either the filtered Bestellung set or the current user's Projekt, Regie
 * and Wartung links. It can then append orders of favourite projects, removes duplicates by
 * BestellNr, and fills the address objects from one batched lookup keyed by the stored address
 * codes. Creating an order ensures and loads the Vorgang, resolves the three addresses, draws a
 * number from the Nummernkreis service and saves the new Bestellung straight away. Positions are
 * projected directly into DTOs, and delivered quantities are summed afterwards in memory.
 */
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using ICSharpCode.SharpZipLib.Core;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Model.Values.Bestelldaten;
using Alvedor.Api.Service.AutoMapper;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.LieferscheinApp;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Nummernkreis;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Service.Services.Bestellwesen.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Favoriten.Contracts;
using Alvedor.Api.Service.Services.Firmenstamm.Contracts;
using Alvedor.Api.Service.Services.LieferscheinApp.Contracts;
using Alvedor.Api.Service.Services.Nummernkreis.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Shared.Exceptions.Configuration;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Bestellwesen;

class BestellungService : IBestellungService
{
	private readonly ILogger<BestellungService> _logger;
	private readonly IAlvedorContext _ctx;
	private readonly IBenutzerContext _benutzerContext;
	private readonly IRechtService _rechtService;
	private readonly IAdresseService _adresseService;
	private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
	private readonly INummernkreisService _nummernkreisService;
	private readonly IFirmenstammService _firmenstammService;
	private readonly IBestellungEinstellungService _bestellungEinstellungService;
	private readonly IAbteilungService _abteilungService;
	private readonly IVorgangHelperService _vorgangHelperService;
	private readonly IBestellungAdressHelperService _bestellungAdressHelperService;
	private readonly IRohstoffService _rohstoffService;
	private readonly IFavoritenService _favoritenService;

	/// <summary>
	/// Only stores the injected services. No argument is checked here, so a missing dependency
	/// shows up at its first use.
	/// </summary>
	public BestellungService(ILogger<BestellungService> logger,
		IAlvedorContext ctx,
		IRechtService rechtService,
		IMapperConfigurationFactory mapperConfigurationFactory,
		IBenutzerContext benutzerContext,
		IAdresseService adresseService,
		INummernkreisService nummernkreisService,
		IFirmenstammService firmenstammService,
		IBestellungEinstellungService bestellungEinstellungService,
		IAbteilungService abteilungService,
		IVorgangHelperService vorgangHelperService,
		IBestellungAdressHelperService bestellungAdressHelperService,
		IRohstoffService rohstoffService,
		IFavoritenService favoritenService)
	{
		_logger = logger;
		_ctx = ctx;
		_benutzerContext = benutzerContext;
		_adresseService = adresseService;
		_nummernkreisService = nummernkreisService;
		_firmenstammService = firmenstammService;
		_bestellungEinstellungService = bestellungEinstellungService;
		_abteilungService = abteilungService;
		_vorgangHelperService = vorgangHelperService;
		_bestellungAdressHelperService = bestellungAdressHelperService;
		_rohstoffService = rohstoffService;
		_favoritenService = favoritenService;
		_rechtService = rechtService;
		_mapperConfigurationFactory = mapperConfigurationFactory;
	}

	public async Task<IEnumerable<DtoBestellung>> LoadBestellungenAsync(DtoFilterBestellung? filter)
	{
		_logger.LogTrace("{Method} ({@filter})", nameof(LoadBestellungenAsync), filter);

		// A right below Lesen yields an empty list rather than an exception, so callers cannot
		// tell "no right" from "no orders".
		if ((await _rechtService.LoadRechtByIdAsync(Shared.Dto.Recht.Recht.Bestellungen)).Level < RechtLevel.Lesen) return Array.Empty<DtoBestellung>();

		// Both filter values at once are rejected here. GetBestellungFilterExpression would
		// otherwise silently keep only the VorgangsNr condition.
		if (!string.IsNullOrEmpty(filter?.BestellNr) && !string.IsNullOrEmpty(filter.VorgangsNr))
			throw new AlvedorInvalidOperationException("Filter mit Vorgangsnummer und Bestellnummer wird nicht unterstuezt.");

		// A null expression, when neither number is given, switches the loader to the current
		// user's own Projekt, Regie and Wartung orders.
		var expression = GetBestellungFilterExpression(filter);
		var bestellungen = await LoadBestellungenAsync(expression);

		if (filter?.ProjektFavoritBestellungen == true)
		{
			// The numbers already loaded are handed over so favourites can be compared against
			// them. Any overlap that remains is removed by the DistinctBy below.
			var projektBestellungen = await LoadProjektFavoritBestellungenAsync(filter, bestellungen.Select(b => b.BestellNr).ToList());
			bestellungen.AddRange(projektBestellungen);
		}

		// DistinctBy keeps the first occurrence. Directly loaded orders therefore win over the
		// same BestellNr appended from project favourites.
		bestellungen = bestellungen.DistinctBy(bestellung => bestellung.BestellNr).ToList();

		// All address codes of all orders are resolved in one service call, then assigned per
		// order by PatchAdressen.
		var adressen = await LoadAdressenAsync(bestellungen);
		PatchAdressen(bestellungen, adressen.ToList());


		return bestellungen.OrderBy(b => b.BestellNr);
	}

	public async Task<DtoBestellung> AddVorgangBestellung(DtoBestellungAnlegen bestellDaten)
	{
		_logger.LogTrace("{Method} ({@bestellDaten})", nameof(AddVorgangBestellung), bestellDaten);

		// Creating needs at least Schreiben. Unlike reading, a missing right throws.
		if ((await _rechtService.LoadRechtByIdAsync(Shared.Dto.Recht.Recht.Bestellungen)).Level < RechtLevel.Schreiben) throw new AlvedorInvalidOperationException("Bestellung Anlegen nicht erlaubt.");
		if (string.IsNullOrEmpty(bestellDaten.Lieferant)) throw new AlvedorInvalidOperationException("Kein Lieferant angegeben.");

		var bestellSettings = await _bestellungEinstellungService.LoadEinstellungenAsync();

		var firmenAdresse = await _firmenstammService.LoadEigeneFirmaAsync();
		// A missing own company address is fatal only when the settings may take the delivery
		// address from the Firmenstamm. With the setting Nie, creation continues and null is
		// passed on as the company code.
		if (firmenAdresse.Firmenadresse == null && bestellSettings.LieferadresseAusFirmenstamm != Enums.LieferscheinApp.LieferadresseAusFirmenstamm.Nie)
			throw new AlvedorServerConfigurationException("Eigene Adresse (Lieferadresse) konnte nicht aufgeloest werden.");

		// EnsureVorgangAsync runs before LoadVorgangDatenAsync so that the Vorgang data can be
		// loaded afterwards.
		await _vorgangHelperService.EnsureVorgangAsync(bestellDaten.Vorgang);
		var vorgangDaten = await _vorgangHelperService.LoadVorgangDatenAsync(bestellDaten.Vorgang);

		var addresseKuerzel = await _bestellungAdressHelperService.GetLieferKommissionAdresseAsync(vorgangDaten, bestellSettings, firmenAdresse.Firmenadresse?.AdrNrGes);
		// Delivery address and commission may stay null and are then simply not written. Only an
		// unresolved Lieferant aborts the creation.
		var adressen = await LoadAdressenAsync(addresseKuerzel.lieferadresse, addresseKuerzel.Kommission, bestellDaten.Lieferant);
		if (adressen.lieferant == null) throw new AlvedorServerConfigurationException("Lieferant '" + bestellDaten.Lieferant + "' konnte nicht aufgeloest werden.");

		// Falls back to the default Abteilung when the Vorgang has none. The non-null assertion in
		// the next call relies on this assignment.
		vorgangDaten.AbteilungsNr ??= await _abteilungService.LoadDefaultAbteilungAsync();

		// The Bestellung is saved inside this call. An exception after it would leave a stored
		// order behind.
		var bestellnummer = await CreateBestellungAsync(bestellDaten, vorgangDaten.AbteilungsNr!.Value, bestellDaten.Vorgang.GetBestellArt(), BestellFortschritt.Eingetragen, bestellDaten.Vorgang.VorgangsNr, adressen.lieferadresse, adressen.kommission, adressen.lieferant);
		// The result is built from the inputs and the resolved addresses, not reloaded from the
		// database. Fields set only during creation, such as LieferTermin, are not part of it.
		var result = new DtoBestellung()
		{
			BestellNr = bestellnummer,
			Beschreibung = bestellDaten.Beschreibung,
			Lieferadresse = adressen.lieferadresse,
			Kommission = adressen.kommission,
			Lieferant = adressen.lieferant
		};

		return result;
	}

	public async Task<IEnumerable<DtoBestellPosition>> LoadBestellPostionenAsync(string bestellnummer)
	{
		_logger.LogTrace("{Method} ({bestellnummer})", nameof(LoadBestellPostionenAsync), bestellnummer);

		if ((await _rechtService.LoadRechtByIdAsync(Shared.Dto.Recht.Recht.Bestellungen)).Level < RechtLevel.Lesen) return Array.Empty<DtoBestellPosition>();

		// A fresh mapping configuration is built on every call. ProjectTo turns it into the SQL
		// projection, so only the mapped columns and the Lieferungen are queried.
		var mapper = _mapperConfigurationFactory.Create(cfg =>
		{
			cfg.CreateMap<BestellPos, DtoBestellPosition>()
				.ForMember(d => d.BestellKey, opt => opt.MapFrom(b => b.BestKey))
				.ForMember(d => d.Kurztext1, opt => opt.MapFrom(b => b.ArtText1))
				.ForMember(d => d.Kurztext2, opt => opt.MapFrom(b => b.ArtText2))
				.ForMember(d => d.Bereich, opt => opt.MapFrom(b => b.ArtKat))
				.ForMember(d => d.Artikelnummer, opt => opt.MapFrom(b => b.ArtNr))
				.ForMember(d => d.Titel, opt => opt.MapFrom(b => b.PosTitel))
				.ForMember(d => d.Positionsnummer, opt => opt.MapFrom(b => b.PosNr))
				.ForMember(d => d.UnterPositionsnummer, opt => opt.MapFrom(b => b.PosUNr))
				.ForMember(d => d.Einheit, opt => opt.MapFrom(b => b.Einheit))
				.ForMember(d => d.Preiseinheit, opt => opt.MapFrom(b => b.PreisEH!.GetValueOrDefault()))
				.ForMember(d => d.AnzahlBestellt, opt => opt.MapFrom(b => b.BestMenge!.GetValueOrDefault()))
				.ForMember(d => d.Nettopreis, opt => opt.MapFrom(b => b.NettoEP))
				.ForMember(d => d.LieferPositionen, opt => opt.MapFrom(b => b.Lieferungen));

			cfg.CreateMap<Lieferung, DtoLieferPosition>()
				.ForMember(d => d.BestellKey, opt => opt.MapFrom(b => b.BestKey))
				.ForMember(d => d.LieferMenge, opt => opt.MapFrom(b => b.LieferMenge!.GetValueOrDefault()));
		});

		var bestellungen = await _ctx.BestellPos
			.Where(p => p.BestellNr == bestellnummer)
			.ProjectTo<DtoBestellPosition>(mapper)
			.ToListAsync();

		// The delivered total is computed after the query as the sum of the LieferMenge values.
		// For example, deliveries of 3 and 2 give 5, an empty list gives 0, and a null list leaves
		// the total null.
		foreach (var bestellung in bestellungen)
		{
			bestellung.AnzahlBereitsGeliefert = bestellung.LieferPositionen?.Sum(l => l.LieferMenge);
		}

		return bestellungen;
	}

	private async Task<IEnumerable<DtoBestellung>> LoadProjektFavoritBestellungenAsync(DtoFilterBestellung filter, List<string> bereitsVorhandeneBestellnummern)
	{
		_logger.LogTrace("{Method} ({@filter}, {bereitsVorhandeneBestellnummern})", nameof(LoadProjektFavoritBestellungenAsync), filter, bereitsVorhandeneBestellnummern);


		// Repeats the caller's flag check, so a direct call without the flag returns an empty list
		// without querying favourites.
		if (filter?.ProjektFavoritBestellungen == true)
		{
			// Only favourites whose LookupType is Projekt count. Their Vorgangsnummer is later
			// used as the project number.
			List<DtoVorgangSucheErgebnisBase>? projektFavoriten = (await _favoritenService.LoadFavoritenAsync(filter.ProjektFavoritBestellungenBezugsziel)).ToList()
				.Where(t => t.LookupType == LookupType.Projekt).ToList();

			List<DtoVorgangSucheErgebnisBase>? filteredProjektFavoriten = projektFavoriten.ToList();
			if (filteredProjektFavoriten.Any())
			{
				foreach (DtoVorgangSucheErgebnisBase? projektFavorit in filteredProjektFavoriten.Where(projektFavorit => bereitsVorhandeneBestellnummern.Contains(projektFavorit.Vorgangsnummer)))
				{
					projektFavoriten.Remove(projektFavorit);
				}

				// Loads every order linked to any of the favourite project numbers. The caller's
				// DistinctBy on BestellNr merges overlaps with the directly loaded orders.
				return await LoadBestellungenZuProjektenAsync(filteredProjektFavoriten.Select(p => p.Vorgangsnummer));
			}
		}
		// Reached when the flag is not set or no project favourite exists.
		return new List<DtoBestellung>();
	}

	private async Task<(DtoAdresseHauptkontakte? lieferadresse, DtoAdresseHauptkontakte? kommission, DtoAdresseHauptkontakte? lieferant)> LoadAdressenAsync(string? lieferadresseKuerzel, string? kommissionKuerzel, string? lieferantKuerzel)
	{
		_logger.LogTrace("{Method} ({lieferadresseKuerzel}, {kommission}, {lieferant})", nameof(LoadAdressenAsync), lieferadresseKuerzel, kommissionKuerzel, lieferantKuerzel);

		// Null codes are left out, so the address service is asked only for codes that were
		// actually given, all in one batch.
		var kuerzel = new List<string>();
		if (lieferadresseKuerzel != null) kuerzel.Add(lieferadresseKuerzel);
		if (kommissionKuerzel != null) kuerzel.Add(kommissionKuerzel);
		if (lieferantKuerzel != null) kuerzel.Add(lieferantKuerzel);

		var adressen = (await _adresseService.LoadAdressenHauptkontakteAsync(kuerzel)).ToList();

		DtoAdresseHauptkontakte? lieferadresse = null;
		DtoAdresseHauptkontakte? kommission = null;
		DtoAdresseHauptkontakte? lieferant = null;

		// Matching ignores case under the current culture, so a code "ab12" finds an address
		// stored as "AB12". A code without a match leaves its slot null.
		if (lieferadresseKuerzel != null) lieferadresse = adressen.FirstOrDefault(a => lieferadresseKuerzel.Equals(a.AdrNrGes, StringComparison.CurrentCultureIgnoreCase));
		if (kommissionKuerzel != null) kommission = adressen.FirstOrDefault(a => kommissionKuerzel.Equals(a.AdrNrGes, StringComparison.CurrentCultureIgnoreCase));
		if (lieferantKuerzel != null) lieferant = adressen.FirstOrDefault(a => lieferantKuerzel.Equals(a.AdrNrGes, StringComparison.CurrentCultureIgnoreCase));


		return (lieferadresse, kommission, lieferant);
	}

	private async Task<string> CreateBestellungAsync(DtoBestellungAnlegen bestellDaten, int abteilungsNr, BestellArt bestellArt, BestellFortschritt bestellFortschritt,
		string vorgangsnNr, DtoAdresse? lieferadresse, DtoAdresse? kommission, DtoAdresse? lieferant)
	{
		_logger.LogTrace("{Method} ({bestellDaten}, {abteilungsNr}, {bestellArt}, {vorgangsnNr}, {lieferadresse}, {kommission}, {lieferant})", nameof(CreateBestellungAsync), bestellDaten, abteilungsNr, bestellArt, vorgangsnNr, lieferadresse, kommission, lieferant);

		// The number is drawn from the Nummernkreis before saving. If SaveChangesAsync fails, that
		// number has still been drawn.
		var bestellung = new Bestellung
		{
			BestellNr = await _nummernkreisService.GetNextVorgangsNummerAsync(VorgangsArt.Bestellung),
			AbteilungsNr = abteilungsNr,
			BedarfsmeldungId = 0,
			BestellArt = bestellArt,
			BestellAdr = lieferant?.AdrNrGes,
			BestellFortschritt = bestellFortschritt,
			Bezeichnung = bestellDaten.Beschreibung,
			DelNotizen = await _rohstoffService.LoadDefaultDelNotizAsync(),
			DateCreate = DateTime.Now,
			KonditionsNr = (short?)(lieferant?.ZahlungsKondition ?? -1),
			LieferTermin = DateTime.Today.AddWerktage(1),
			UebertragungsArt = 0,
			UserCreate = _benutzerContext.Anmeldekuerzel,
			RetourenBezugKennung = 0,
			SachBearb = _benutzerContext.Anmeldekuerzel,
			VorgangsNr = vorgangsnNr
		};

		if (kommission != null)
		{
			bestellung.KomAdr = kommission.AdrNrGes;
			// The name is "Vorname Name" when a first name exists, otherwise just Name. For
			// example, Vorname "A" and Name "B" give "A B", while an empty Vorname gives "B".
			bestellung.KomName = string.IsNullOrEmpty(kommission.Vorname) ? kommission.Name : $"{kommission.Vorname} {kommission.Name}";
			// Empty Ort and Plz of the commission are stored as null. The delivery address block
			// below copies them unchanged, including empty strings.
			bestellung.KomOrt = string.Empty == kommission.Ort.Ort ? null : kommission.Ort.Ort;
			bestellung.KomPlz = string.Empty == kommission.Ort.Plz ? null : kommission.Ort.Plz;
			bestellung.KomStr = kommission.Strasse;
			// Zusatz goes through ShortenString(40) for both the commission and the delivery
			// address.
			bestellung.KomZusatz = kommission.Zusatz.ShortenString(40);
		}

		if (lieferadresse != null)
		{
			bestellung.LieferAdr = lieferadresse.AdrNrGes;
			bestellung.LieferName = string.IsNullOrEmpty(lieferadresse.Vorname) ? lieferadresse.Name : $"{lieferadresse.Vorname} {lieferadresse.Name}";
			bestellung.LieferOrt = lieferadresse.Ort.Ort;
			bestellung.LieferPlz = lieferadresse.Ort.Plz;
			bestellung.LieferStr = lieferadresse.Strasse;
			bestellung.LieferZusatz = lieferadresse.Zusatz.ShortenString(40);
		}

		var bestellungEntity = await _ctx.Bestellung.AddAsync(bestellung);
		// Saves immediately. The returned number is the one assigned in the initializer and
		// carried by the tracked entity.
		await _ctx.SaveChangesAsync();

		return bestellungEntity.Entity.BestellNr;
	}

	private async Task<List<DtoBestellung>> LoadBestellungenAsync(Expression<Func<Bestellung, bool>>? expression)
	{
		_logger.LogTrace("{Method} ({@expression})", nameof(LoadBestellungenAsync), expression);

		var mapper = _mapperConfigurationFactory.Create(cfg => { cfg.MapBestellung(); });

		// Without a filter, three queries collect the orders whose linked Projekt, Regie or
		// WartungAuftragV2 names the logged-in user as SachBearb. TagWith labels each query in the
		// generated SQL.
		if (expression == null)
		{
			var projekte = await _ctx.BestellungProjekt
				.TagWith("Bestellungen Projekt")
				.Where(b => b.Projekt.SachBearb == _benutzerContext.Anmeldekuerzel)
				.WhereFortschrittAnzeigeLieferscheinapp()
				.ProjectTo<DtoBestellung>(mapper)
				.ToListAsync();

			var regie = await _ctx.BestellungRegie
				.TagWith("Bestellungen Regie")
				.Where(b => b.Regie.SachBearb == _benutzerContext.Anmeldekuerzel)
				.WhereFortschrittAnzeigeLieferscheinapp()
				.ProjectTo<DtoBestellung>(mapper)
				.ToListAsync();

			var wartung = await _ctx.BestellungWartungAuftragV2
				.TagWith("Bestellungen Wartung")
				.Where(b => b.WartungAuftragV2.SachBearb == _benutzerContext.Anmeldekuerzel)
				.WhereFortschrittAnzeigeLieferscheinapp()
				.ProjectTo<DtoBestellung>(mapper)
				.ToListAsync();

			// Union drops only entries that DtoBestellung equality treats as equal. The caller's
			// DistinctBy on BestellNr handles the remaining duplicates.
			return projekte.Union(regie).Union(wartung).ToList();
		}

		// The filtered path uses the same progress filter as the per-user path but applies no user
		// restriction.
		return await _ctx.Bestellung
			.Where(expression)
			.WhereFortschrittAnzeigeLieferscheinapp()
			.ProjectTo<DtoBestellung>(mapper)
			.ToListAsync();
	}

	private async Task<List<DtoBestellung>> LoadBestellungenZuProjektenAsync(IEnumerable<string> projektnummern)
	{
		_logger.LogTrace("{Method} ({projektnummern})", nameof(LoadBestellungenZuProjektenAsync), projektnummern);

		var mapper = _mapperConfigurationFactory.Create(cfg => { cfg.MapBestellung(); });

		// Contains on the number list becomes a SQL IN condition. An empty list returns no orders.
		var projekte = await _ctx.BestellungProjekt
			.TagWith("Bestellungen Projekt")
			.Where(b => projektnummern.Contains(b.Projekt.ProjNr))
			.WhereFortschrittAnzeigeLieferscheinapp()
			.ProjectTo<DtoBestellung>(mapper)
			.ToListAsync();

		return projekte;
	}

	private Task<IEnumerable<DtoAdresseHauptkontakte>> LoadAdressenAsync(IList<DtoBestellung> bestellungen)
	{
		_logger.LogTrace("{Method} ({bestellungen})", nameof(LoadAdressenAsync), bestellungen);

		// Starting from an empty array allows chaining Union over the three code columns. Null and
		// empty codes are removed, so orders without addresses add nothing to the lookup.
		var adressen = Array.Empty<string>()
			.Union(bestellungen.Select(b => b.LieferantKuerzel))
			.Union(bestellungen.Select(b => b.KommissionKuerzel))
			.Union(bestellungen.Select(b => b.LieferadresseKuerzel))
			.Where(adr => !string.IsNullOrEmpty(adr))
			.Distinct()
			.Select(a => a!);

		// The task is returned without awaiting, so the trace above is written before the lookup
		// starts.
		return _adresseService.LoadAdressenHauptkontakteAsync(adressen);
	}

	private static Expression<Func<Bestellung, bool>>? GetBestellungFilterExpression(DtoFilterBestellung? filter)
	{
		Expression<Func<Bestellung, bool>>? expression = null;
		// Each condition replaces the previous one instead of combining with it, so a set
		// VorgangsNr overrides a set BestellNr. The lambda captures filter, which is checked for
		// null first.
		if (!string.IsNullOrEmpty(filter?.BestellNr)) expression = b => b.BestellNr == filter.BestellNr;
		if (!string.IsNullOrEmpty(filter?.VorgangsNr)) expression = b => b.VorgangsNr == filter.VorgangsNr;
		return expression;
	}

	private static void PatchAdressen(IEnumerable<DtoBestellung> bestellungen, IReadOnlyCollection<DtoAdresseHauptkontakte> adressen)
	{
		// An empty code leaves the existing address property unchanged. A code without a match
		// overwrites it with null. Matching uses ordinal, case-sensitive equality, unlike the
		// case-insensitive lookup used when creating an order.
		foreach (var bestellung in bestellungen)
		{
			if (!string.IsNullOrEmpty(bestellung.LieferantKuerzel))
				bestellung.Lieferant = adressen.FirstOrDefault(a => a.AdrNrGes == bestellung.LieferantKuerzel);
			if (!string.IsNullOrEmpty(bestellung.KommissionKuerzel))
				bestellung.Kommission = adressen.FirstOrDefault(a => a.AdrNrGes == bestellung.KommissionKuerzel);
			if (!string.IsNullOrEmpty(bestellung.LieferadresseKuerzel))
				bestellung.Lieferadresse = adressen.FirstOrDefault(a => a.AdrNrGes == bestellung.LieferadresseKuerzel);
		}
	}

}
