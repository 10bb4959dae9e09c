using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using LinqKit;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Benutzer;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Extensions;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Aktivitaet;

/// <summary>
/// <see cref="IAktivitaetenRechtService"/>
/// </summary>
internal class AktivitaetenRechtService(ILogger<AktivitaetenRechtService> logger, IRechtService rechtService, IBenutzerContext benutzerContext, IMemoryCache memoryCache, IAlvedorServiceProviderFactory serviceProviderFactory) : IAktivitaetenRechtService
{
	/// <summary>
	/// Group levels stored on an Art are multiplied by this factor before the cast to RechtLevel.
	/// For example, the entry "2=5" gives group 2 the level (RechtLevel)50.
	/// </summary>
	private const int KorrekturFaktorVerzeichnisrechtRechtlevel = 10;
	private const string MemoryCacheKey = nameof(AktivitaetenRechtService);
	/// <summary>
	/// Used both as the lookup argument and as the exact GrdNummer that the returned Grunddaten
	/// entry must match.
	/// </summary>
	private const string SettingsKey = "WFLOWArtRecht";

	/// <summary>
	/// Refresh interval passed to both per-Mandant cache entries: the activation flag and the
	/// merged Art rights.
	/// </summary>
	private readonly static TimeSpan MemoryCacheRefresh = TimeSpan.FromMinutes(30);

	/// <summary>
	/// <see cref="IAktivitaetenRechtService.EnsureAktivitaetenWegDelegierenAsync"/>
	/// </summary>
	/// <param name="vorherigerEigentuemer"></param>
	/// <returns></returns>
	public async Task EnsureAktivitaetenWegDelegierenAsync(string vorherigerEigentuemer)
	{
		logger.LogTrace("{Method} ({vorherigerEigentuemer})", nameof(EnsureAktivitaetenWegDelegierenAsync), vorherigerEigentuemer);
		// Case-sensitive comparison. Only an exact match with the logged-in Anmeldekuerzel skips
		// the delegation check.
		if (vorherigerEigentuemer != benutzerContext.Anmeldekuerzel)
		{
			await rechtService.EnsureZugriffAsync(Recht.Aktivitaetenmanagement_WegDelegieren, RechtLevel.Delegiert);
		}
	}

	/// <summary>
	/// <see cref="IAktivitaetenRechtService.EnsureAktivitaetenNichtEigeneSchreibenAsync"/>
	/// </summary>
	/// <param name="aktuellenEigentuemer"></param>
	/// <returns></returns>
	public async Task EnsureAktivitaetenNichtEigeneSchreibenAsync(string aktuellenEigentuemer)
	{
		logger.LogTrace("{Method} ({aktuellenEigentuemer})", nameof(EnsureAktivitaetenNichtEigeneSchreibenAsync), aktuellenEigentuemer);
		// Current-culture, case-insensitive comparison. An owner that differs only in letter case
		// counts as the user's own.
		if (!string.Equals(aktuellenEigentuemer, benutzerContext.Anmeldekuerzel, StringComparison.CurrentCultureIgnoreCase))
		{
			await rechtService.EnsureZugriffAsync(Recht.Aktivitaetenmanagement_NichtEigene, RechtLevel.Delegiert);
		}
	}

	/// <summary>
	/// <see cref="IAktivitaetenRechtService.EnsureAktivitaetArtAsync"/>
	/// </summary>
	/// <param name="artId"></param>
	/// <param name="mindestLevel"></param>
	/// <returns></returns>
	/// <exception cref="AlvedorMissingRightsException"></exception>
	public async Task EnsureAktivitaetArtAsync(int? artId, RechtLevel mindestLevel)
	{
		logger.LogTrace("{Method} ({artId}, {mindestLevel})", nameof(EnsureAktivitaetArtAsync), artId, mindestLevel);
		// A null or negative artId skips the check entirely. Callers pass -1 when an Aktivitaet
		// has no ArtId.
		if (artId != null && artId >= 0)
		{
			var level = await GetAktiviaetenArtRechtAsync(artId.Value);
			if (level < mindestLevel)
			{
				throw new AlvedorMissingRightsException(Zugriff.KeinerWeg, level, mindestLevel);
			}
		}
	}

	/// <summary>
	/// <see cref="IAktivitaetenRechtService.LoadAllAktivitaetenArtRechteAsync"/>
	/// </summary>
	/// <returns></returns>
	public async Task<Dictionary<int, RechtLevel>?> LoadAllAktivitaetenArtRechteAsync()
	{
		logger.LogTrace("{Method} ()", nameof(LoadAllAktivitaetenArtRechteAsync));
		// Case-insensitive match on the literal ADMIN login bypasses all Art rights.
		var istAdmin = string.Equals(benutzerContext.Anmeldekuerzel, "ADMIN", StringComparison.CurrentCultureIgnoreCase);
		var artRechtAktivTask = LoadOrGetArtRechtAktivAsync();
		// The check runs unconditionally, but the || short-circuit means ADMIN never awaits it. A
		// null result tells callers that no per-Art restriction applies.
		if (istAdmin || !await artRechtAktivTask)
		{
			//Admin, kein Abgleich für Aktivitäten vorhanden oder Rechte auf Gruppenebene nicht aktiv,
			//somit soll null zurück kommen und keine Rechte zugeordnet werden
			return null;
		}
		var artRechte = await LoadAktivitaetenArtRechteAsync();
		//bestehende Rechte des Benutzers je Art zuordnen.
		var comparer = new LambdaComparer<DtoArtRecht>((one, two) => one.ArtId == two.ArtId, recht => recht.GetHashCode());
	
		// Matching on Anmeldekuerzel is case-sensitive here, unlike GetAktiviaetenArtRechtAsync.
		// Distinct keeps the first entry per ArtId so ToDictionary receives each key once.
		Dictionary<int, RechtLevel> artRechteZuordnung =
		artRechte.Where(artRecht => artRecht.Anmeldekurzel == benutzerContext.Anmeldekuerzel)
			.Distinct(comparer)
			.ToDictionary(art => art.ArtId, art => art.Level);
		return artRechteZuordnung;
	}
	/// <summary>
	/// Ermittelt das angemeldete Benutzer inkl. seiner Rechte
	/// </summary>
	/// <param name="aktivitaetenArtId"></param>
	/// <returns></returns>
	private async Task<RechtLevel> GetAktiviaetenArtRechtAsync(int aktivitaetenArtId)
	{
		logger.LogTrace("{Method} ({aktivitaetenArtId})", nameof(GetAktiviaetenArtRechtAsync), aktivitaetenArtId);
		var istAdmin = string.Equals(benutzerContext.Anmeldekuerzel, "ADMIN", StringComparison.CurrentCultureIgnoreCase);
		var artRechtAktivTask = LoadOrGetArtRechtAktivAsync();
		// Returning Admin means every mindestLevel is met, so no Art restriction applies.
		if (istAdmin || !await artRechtAktivTask)
		{
			//Admin, kein Abgleich für Aktivitäten vorhanden oder Rechte auf Gruppenebene nicht aktiv,
			//somit keine Einschränkungen für die Rechte
			return RechtLevel.Admin;
		}
		var artRechte = await LoadAktivitaetenArtRechteAsync();
		// Only active users appear in the merged list. While group rights are active, an inactive
		// or unknown user finds no entry and gets Keine.
		var artRecht = artRechte.FirstOrDefault(a => a.ArtId == aktivitaetenArtId
		&& string.Equals(benutzerContext.Anmeldekuerzel, a.Anmeldekurzel
		, StringComparison.CurrentCultureIgnoreCase));
		return artRecht?.Level ?? RechtLevel.Keine;
	}

	/// <summary>
	/// Prüft ob der Abgleich der Aktivitätenarten auf Benutzerebene aktiv ist
	/// </summary>
	/// <returns>Rechte ja oder nein</returns>
	public async Task<bool> LoadOrGetArtRechtAktivAsync()
	{
		logger.LogTrace("{Method} ()", nameof(LoadOrGetArtRechtAktivAsync));
		// The setting applies per Mandant, so the cache key carries the Mandant but not the user.
		var cacheKey = $"{nameof(AktivitaetenRechtService)}{nameof(LoadOrGetArtRechtAktivAsync)}{benutzerContext.Mandant}";
		// A null cached value counts as inactive.
		var aktiviert = (await memoryCache.CreateAutoRefreshAsync<bool?>(logger, cacheKey, async () =>
		{
			var aktiv = false;
			using var scope = serviceProviderFactory.ServiceProvider.CreateScope();
			//Httpcontext wird benötigt, wenn per Batch gearbeitet wird
			if (scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext == null)
			{
				scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext();
			}
			// Replaces the query of that HttpContext with a single "mandant" entry holding the
			// caller's Mandant.
			scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext.Request.Query = new QueryCollection(new Dictionary<string, Microsoft.Extensions.Primitives.StringValues>() { { "mandant", new Microsoft.Extensions.Primitives.StringValues(benutzerContext.Mandant) } });

			//Prüfung, ob Rechteprüfung auf Gruppenebene durchzuführen ist
			var grunddaten = (await scope.ServiceProvider.GetRequiredService<IGrunddatenService>().LoadAllgemeinAsync(SettingsKey)).FirstOrDefault(d => d.GrdNummer == SettingsKey);
			// False when the entry is missing or its content does not parse as a boolean.
			// bool.TryParse accepts "true" in any letter case.
			return grunddaten != null && bool.TryParse(grunddaten.GrdInhalt, out aktiv) && aktiv;
		}, MemoryCacheRefresh)) ?? false;
		logger.LogDebug("Aktivitaetenart-Gruppenrechte aktiviert:{aktiviert}", aktiviert );
		return aktiviert;
	}

	/// <summary>
	/// Lädt die eingerichteten Benutzergruppen für Aktivitäten und merged selbige auf die Benutzerebene
	/// </summary>
	/// <returns>Liste von <see cref="DtoArtRecht"/></returns>
	private async Task<IEnumerable<DtoArtRecht>> LoadAktivitaetenArtRechteAsync()
	{
		logger.LogTrace("{Method}()", nameof(LoadAktivitaetenArtRechteAsync));
		// One cache entry per Mandant holds the rights of every active user for every Art. Lookups
		// for a single user filter this list.
		var cacheKey = $"{nameof(AktivitaetenRechtService)}{nameof(LoadAktivitaetenArtRechteAsync)}{benutzerContext.Mandant}";

		return (await memoryCache.CreateAutoRefreshAsync(logger, cacheKey, async () =>
		{
			using var scope = serviceProviderFactory.ServiceProvider.CreateScope();
			//Httpcontext wird benötigt, wenn per Batch gearbeitet wird
			if (scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext == null)
			{
				scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext();
			}
			scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext.Request.Query = new QueryCollection(new Dictionary<string, Microsoft.Extensions.Primitives.StringValues>() { { "mandant", new Microsoft.Extensions.Primitives.StringValues(benutzerContext.Mandant) } });
			using var context = scope.ServiceProvider.GetRequiredService<IAlvedorContext>();

			//Gruppenrechte mit deren Zuordnung laden

			var aktivitaetenArtRechte = await context.WflowArten.Select(v => new { Id = v.ArtId, v.Rechte }).ToListAsync();
			var zugeordneteArtRechte = aktivitaetenArtRechte.Select(
				art => GetArtRechteFuerGruppen(art.Id, art.Rechte)).ToList();
			//durch GruppenZugaenge iterieren und ggf. Unter den AktivitaetenArtRechte das höhere Recht ablegen
			var aktiveBenutzer = (await scope.ServiceProvider.GetRequiredService<IBenutzerService>().LoadAllAktiveBenutzerAsync()).ToList();
			// Cross product of Arten and active users. For example, 3 Arten and 4 active users
			// give 12 DtoArtRecht entries.
			var result = zugeordneteArtRechte.SelectMany(a => aktiveBenutzer // pro Eintrag der zugeordenetenArtRechte iterieren
				, (a, b) => MergeBenutzerUndGruppen(a, b)).ToList();
			return result;
		}, MemoryCacheRefresh));
	}

	/// <summary>
	/// Macht aus einer Flach-Liste mit der Zuordnung einzelner Gruppen und Level ein ZugriffsDTO
	/// </summary>
	/// <param name="artId"></param>
	/// <param name="rechte"></param>
	/// <returns></returns>
	private DtoArtRechtGruppen GetArtRechteFuerGruppen(int artId, string rechte)
	{
		var getzielteRechte = new DtoArtRechtGruppen() { ArtId = artId };
		// A null or empty Rechte string leaves GruppenRechte empty. MergeBenutzerUndGruppen then
		// grants Admin to everyone for this Art.
		if (string.IsNullOrEmpty(rechte))
		{
			return getzielteRechte;
		}
		var dataGroups = rechte.Contains('|') ? rechte.Split('|') : new[] { rechte };//unterstützt mehrere Zuordnungen auf Gruppenebene durch | getrennt : "1=1|2=5"=> 1=1 and 2=5
		foreach (var rightsData in dataGroups)
		{
			var allRights = rightsData.Split('='); //zerlegen der Zuordnung der Gruppe und Level
			// A non-numeric part throws FormatException, and a pair without '=' throws
			// IndexOutOfRangeException. A group listed twice fails on Add. Any such exception
			// leaves the cache factory.
			getzielteRechte.GruppenRechte.Add(int.Parse(allRights[0]), (RechtLevel)(int.Parse(allRights[1])* KorrekturFaktorVerzeichnisrechtRechtlevel)); //Umwandeln in den Int Wert
		}
		return getzielteRechte;
	}
	/// <summary>
	/// Mischt die gruppen Rechte mit den evtl. zugeordneten Rechten an den Benutzer zusammen. am Ende kommt DtoArtRecht zurück
	/// </summary>
	/// <param name="art">Rechte für die art an eine art</param>
	/// <param name="benutzer">Liste von Benutzergruppenzugänge</param>
	/// <returns><see cref="DtoArtRecht"/></returns>
	private DtoArtRecht MergeBenutzerUndGruppen(DtoArtRechtGruppen art, DtoBenutzerMitGruppenZugaenge benutzer)
	{
		// A user in none of the Art's groups keeps Keine.
		var dtoArtRecht = new DtoArtRecht() { Anmeldekurzel = benutzer.Anmeldekuerzel, Level = RechtLevel.Keine, ArtId = art.ArtId };
		//Ohne Gruppenrechte an der Art immer alles Vollberechtigt
		if (!art.GruppenRechte.Any())
		{
			dtoArtRecht.Level = RechtLevel.Admin;
			return dtoArtRecht;
		}
		// The Where predicate is evaluated lazily while ForEach raises Level, so the highest group
		// level wins. For example, with groups 1=1 and 2=5 a member of both ends at 50.
		benutzer.GruppenZugaenge.Select(g => g.Gruppe.Id).Where(g => art.GruppenRechte.ContainsKey(g) && dtoArtRecht.Level < art.GruppenRechte[g])
			.ForEach(g => dtoArtRecht.Level = art.GruppenRechte[g]);
		return dtoArtRecht;
	}
}
