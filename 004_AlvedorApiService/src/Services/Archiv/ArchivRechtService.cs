/*
 * Decides whether the current user may see or change archive directories and the files filed under
 * them, separately per Mandant. Each directory stores its rights as group/level pairs, and
 * LadeVerzeichnisrechteAsync expands these against all active users into one cached per-user list
 * per Mandant. GetVerzeichnisrechtAsync and GetAllVerzeichnisrechteIdsAsync filter that list for
 * the caller. A cached per-Mandant setting can switch group rights off; then directory checks
 * return Schreibend and the id list holds every directory. EnsureAccessAsync and
 * CheckFileValideAsync resolve a file to its header and then its directory before asking for the
 * directory right.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Archiv;
using Microsoft.Extensions.Caching.Memory;
using Dto.Archiv;

internal class ArchivRechtService(ILogger<ArchivRechtService> logger, IBenutzerContext benutzerContext, IBenutzerService benutzerService, IMemoryCache memoryCache, IAlvedorServiceProviderFactory serviceProviderFactory, IRechtService rechtService) : IArchivRechtService
{
	/// <summary>
	/// Stored group levels are single numbers that are multiplied by this factor before being cast
	/// to RechtLevel, so a stored 2 becomes (RechtLevel)20.
	/// </summary>
	private const int KorrekturFaktorVerzeichnisrechtRechtlevel = 10;
	/// <summary>
	/// Prefix for the cache key of the deactivation flag; the Mandant is appended so each tenant
	/// gets its own entry.
	/// </summary>
	private const string MemoryCacheKey = "ArchivRechtService";
	private readonly ILogger<ArchivRechtService> _logger = logger;
	private readonly IBenutzerContext _benutzerContext = benutzerContext;
	private readonly IBenutzerService _benutzerService = benutzerService;
	private readonly IMemoryCache _memoryCache = memoryCache;
	private readonly IAlvedorServiceProviderFactory _serviceProviderFactory = serviceProviderFactory;
	private readonly IRechtService _rechtService = rechtService;
	private const string SettingsKey = "bnNETArchiv";
	private const string GruppenRechtevergabeInaktiv = "<RechtevergabeAktiv>false</RechtevergabeAktiv>";
	/// <summary>
	/// Sentinel for "no file id given": CheckFileValideAsync then uses the header id directly.
	/// </summary>
	private const int OhneHeaderId = -1;

	public async Task<RechtLevel> GetVerzeichnisrechtAsync(int verzeichnisId)
	{
		_logger.LogTrace("{Method}({verzeichnisId})", nameof(GetVerzeichnisrechtAsync), verzeichnisId);
		// When group rights are off, the right is Schreibend for every directory and user, before
		// any other rule is checked.
		if (await VerzeichnisGruppenrechteDeaktiviertAsync().ConfigureAwait(false))
			return RechtLevel.Schreibend;

		RechtLevel rechtLevel;
		// Id 0 is treated as a directory open to everyone with write access.
		if (verzeichnisId == 0)
		{
			rechtLevel = RechtLevel.Schreibend;
		}
		else if (string.Equals(_benutzerContext.Anmeldekuerzel, "ADMIN", StringComparison.CurrentCultureIgnoreCase))
		{
			rechtLevel = RechtLevel.Schreibend;
		}
		else
		{
			// Matches on both directory and login; a user who is not active has no entry in the
			// cached list, so the result falls back to Kein.
			DtoVerzeichnisrecht? verzeichnisrecht = (await LadeVerzeichnisrechteAsync().ConfigureAwait(false)).FirstOrDefault(v => v.VerzeichnisId == verzeichnisId && v.Anmeldekurzel == _benutzerContext.Anmeldekuerzel);
			rechtLevel = verzeichnisrecht?.Level ?? RechtLevel.Kein;
		}

		_logger.LogDebug("Rechtlevel fuer Verzeichnis {verzeichnisId}: {rechtLevel}", verzeichnisId, rechtLevel);
		return rechtLevel;
	}

	public async Task<IEnumerable<int>> GetAllVerzeichnisrechteIdsAsync()
	{
		_logger.LogTrace("{Method})", nameof(GetVerzeichnisrechtAsync));
		// The full list is loaded before any shortcut is checked, because three of the four
		// branches return every distinct directory id from it.
		IEnumerable<DtoVerzeichnisrecht> verzeichnisrechte = await LadeVerzeichnisrechteAsync().ConfigureAwait(false);
		if (await VerzeichnisGruppenrechteDeaktiviertAsync().ConfigureAwait(false))
			return verzeichnisrechte.Select(v => v.VerzeichnisId).Distinct().ToList();
		if (string.Equals(_benutzerContext.Anmeldekuerzel, "ADMIN", StringComparison.CurrentCultureIgnoreCase))
			return verzeichnisrechte.Select(v => v.VerzeichnisId).Distinct().ToList();
		// A user who belongs to no group sees every directory; only group members are filtered by
		// level.
		if (!(await _benutzerService.LoadBenutzergruppenAsync().ConfigureAwait(false)).Any())
			return verzeichnisrechte.Select(v => v.VerzeichnisId).Distinct().ToList(); // Keine Gruppe dann alles sichtbar
		// Keeps directories where the caller's merged level is at least Lesend; Distinct guards
		// against repeated ids.
		return verzeichnisrechte.Where(v => v.Anmeldekurzel == _benutzerContext.Anmeldekuerzel && v.Level >= RechtLevel.Lesend).Select(v => v.VerzeichnisId).Distinct().ToList();
	}

	public async Task EnsureAccessAsync(int archivefileId)
	{
		_logger.LogTrace("{Method} ({archivefileId})", nameof(EnsureAccessAsync), archivefileId);
		// The general archive right is checked first, so a user without it fails there before any
		// file or directory lookup runs.
		await _rechtService.EnsureZugriffAsync(Recht.AllgemeinerDokumentenarchiv, RechtLevel.Lesend).ConfigureAwait(false);
		if (!await CheckFileValideAsync(OhneHeaderId, archivefileId).ConfigureAwait(false))
		{
			_logger.LogWarning("Kein Verzeichnisrecht auf die Datei");
			throw new AlvedorZugriffVerweigertException(Zugriff.Recht);
		}
	}

	public async Task<bool> CheckFileValideAsync(int archivHeaderId, int archivefilesId = OhneHeaderId)
	{
		int headerid;
		// Any file id of 0 or more is resolved to its header; the default -1 skips this step.
		if (archivefilesId > OhneHeaderId)
		{
			using var serviceScope = _serviceProviderFactory.ServiceProvider.CreateScopedAlvedorContext(out var context);
			headerid = await context.ArchivFiles.Where(h => h.Id == archivefilesId).Select(h => h.ArchivHeaderId).FirstOrDefaultAsync();
			// A missing file row yields the default 0 from FirstOrDefaultAsync, so an unknown file
			// counts as not accessible.
			if (headerid == 0)
				return false;
		}
		else
		{
			headerid = archivHeaderId;
		}

		using var serviceScope1 = _serviceProviderFactory.ServiceProvider.CreateScopedAlvedorContext(out var context1);
		var tmp = await context1.ArchivHeader.Where(h => h.Id == headerid).Select((h) => new { VerzeichnisId = h.ArchivVerzeichnisLink.VerzeichnisId, StrukturFix = h.StrukturFix }).FirstOrDefaultAsync();
		if (tmp == null)
			return false;

		// The linked directory wins; StrukturFix is used only when the header has no directory
		// link.
		int? verzeichnisId = tmp.VerzeichnisId ?? tmp.StrukturFix;
		if (!verzeichnisId.HasValue) // Failsave. should never happen!!
			return true;

		// Any level above Kein, including Lesend, counts as valid here.
		return await GetVerzeichnisrechtAsync(verzeichnisId.Value) > RechtLevel.Kein;
	}

	#region Private Methods

	//Auto-Refresh Cache
	private static readonly TimeSpan MemoryCacheRefresh = TimeSpan.FromMinutes(30);

	/// <summary>
	/// Receive Verzeichnisrechte by each Benutzer
	/// </summary>
	/// <returns>Verzeichnisrechte by each Benutzer</returns>
	private async Task<IEnumerable<DtoVerzeichnisrecht>> LadeVerzeichnisrechteAsync()
	{
		_logger.LogTrace("{Method}()", nameof(LadeVerzeichnisrechteAsync));
		// The key includes the Mandant so tenants never share one rights list.
		var cacheKey = string.Concat("ArchivRechtServiceLadeVerzeichnisrechteAsync", _benutzerContext.Mandant);
		return await _memoryCache.CreateAutoRefreshAsync(_logger, cacheKey, async () =>
		{
			_logger.LogTrace("Refresh Verzeichnisrechte in Cache. Load from ArchivRecht-Service.");
			using var serviceScope = _serviceProviderFactory.ServiceProvider.CreateScope();
			var httpContextAccessor = serviceScope.ServiceProvider.GetRequiredService<IHttpContextAccessor>();
			// The loader builds its own scope, so a DefaultHttpContext is supplied when there is
			// none, and its query is replaced by a single mandant entry carrying the current
			// tenant before the context and Benutzer service are resolved from that scope.
			httpContextAccessor.HttpContext ??= new DefaultHttpContext();
			httpContextAccessor.HttpContext.Request.Query = new QueryCollection(new Dictionary<string, Microsoft.Extensions.Primitives.StringValues>() { { "mandant", new Microsoft.Extensions.Primitives.StringValues(_benutzerContext.Mandant) } });
			using var context = serviceScope.ServiceProvider.GetRequiredService<IAlvedorContext>();
			List<VerzeichnisIdRecht> temp = await context.ArchivVerzeichnis.Select(v => new VerzeichnisIdRecht { Id = v.Id, Rechte = v.Rechte }).ToListAsync();

			var verzeichnisRechteGruppen = temp.Select(vz => GetVerzeichnisRechteFuerGruppen(vz.Id, vz.Rechte)).ToList();
			var aktiveBenutzer = (await serviceScope.ServiceProvider.GetRequiredService<IBenutzerService>().LoadAllAktiveBenutzerAsync()).ToList();

			_logger.LogTrace("Verzeichnisrechte set to Cache.");

			// Builds the cross product: every directory paired with every active user, so 3
			// directories and 4 users give 12 entries.
			return verzeichnisRechteGruppen.SelectMany(a => aktiveBenutzer, MergeBenutzerUndGruppen).ToList();
		}, MemoryCacheRefresh).ConfigureAwait(false);
	}

	private DtoVerzeichnisrecht MergeBenutzerUndGruppen(DtoVerzeichnisRechtGruppen verzeichnis, Dto.Benutzer.DtoBenutzerMitGruppenZugaenge benutzer)
	{
		var vr = new DtoVerzeichnisrecht { Anmeldekurzel = benutzer.Anmeldekuerzel, Level = RechtLevel.Kein, VerzeichnisId = verzeichnis.VerzeichnisId };
		// A directory with no group pairs gives every user Schreibend.
		if (verzeichnis.GruppenRechte.Count == 0)
		{ //Kein Rechte vergeben - Alle dürfen Zugreiffen
			vr.Level = RechtLevel.Schreibend;
			return vr;
		}

		// Takes the highest level over the user's groups that appear in the directory; with pairs
		// {3: (RechtLevel)10, 8: (RechtLevel)20} and groups 3 and 8, the result is (RechtLevel)20,
		// while a user in neither group keeps Kein.
		foreach (var gruppenid in benutzer.GruppenZugaenge.Select(g => g.Gruppe.Id))
		{
			if (verzeichnis.GruppenRechte.ContainsKey(gruppenid))
				if (vr.Level < verzeichnis.GruppenRechte[gruppenid])
					vr.Level = verzeichnis.GruppenRechte[gruppenid];
		}

		return vr;
	}

	private class VerzeichnisIdRecht
	{
		public int Id { get; set; }
		public string? Rechte { get; set; }
	}

	private DtoVerzeichnisRechtGruppen GetVerzeichnisRechteFuerGruppen(int verzeichnisId, string? rechte)
	{
		var gruppenrechte = new DtoVerzeichnisRechtGruppen { VerzeichnisId = verzeichnisId };
		// Null or empty text leaves GruppenRechte empty, which MergeBenutzerUndGruppen treats as
		// open to all.
		if (string.IsNullOrEmpty(rechte))
			return gruppenrechte;

		// Text such as "3=1|8=2" splits into "3=1" and "8=2"; without a pipe the whole string is a
		// single pair.
		var gruppen = rechte.Contains('|') ? rechte.Split('|') : [rechte];
		foreach (var gruppe in gruppen)
		{
			var gruppenrecht = gruppe?.Split('=');
			// Each pair is group id, then level times the factor, so "8=2" adds group 8 with
			// (RechtLevel)20; a part without '=' throws IndexOutOfRangeException and a non-numeric
			// part makes int.Parse throw FormatException.
			gruppenrechte.GruppenRechte.Add(int.Parse(gruppenrecht![0]), (RechtLevel)(int.Parse(gruppenrecht[1]) * KorrekturFaktorVerzeichnisrechtRechtlevel));
		}

		return gruppenrechte;
	}

	private async Task<bool> VerzeichnisGruppenrechteDeaktiviertAsync()
	{
		_logger.LogDebug("Sind Verzeichnis-Gruppenrechte deaktiviert");
		var cacheKey = string.Concat(MemoryCacheKey, nameof(VerzeichnisGruppenrechteDeaktiviertAsync), _benutzerContext.Mandant);
		var inaktiv = (await _memoryCache.CreateAutoRefreshAsync<bool?>(_logger, cacheKey, async () =>
		{
			using var serviceScope = _serviceProviderFactory.ServiceProvider.CreateScope();
			var httpContextAccessor = serviceScope.ServiceProvider.GetRequiredService<IHttpContextAccessor>();
			httpContextAccessor.HttpContext ??= new DefaultHttpContext();
			httpContextAccessor.HttpContext.Request.Query = new QueryCollection(new Dictionary<string, Microsoft.Extensions.Primitives.StringValues>() { { "mandant", new Microsoft.Extensions.Primitives.StringValues(_benutzerContext.Mandant) } });
			var grunddatenService = serviceScope.ServiceProvider.GetRequiredService<IGrunddatenService>();

			IEnumerable<DtoGrunddaten> grunddatenDtos = await grunddatenService.LoadAllgemeinAsync([SettingsKey]).ConfigureAwait(false);
			_logger.LogTrace("VerzeichnisGruppenrechteDeaktiviertAsync set to Cache.");

			DtoGrunddaten? dto = grunddatenDtos.FirstOrDefault();
			// A missing setting counts as deactivated; otherwise the stored text is searched for
			// the exact fragment in GruppenRechtevergabeInaktiv, so any other spelling or spacing
			// leaves group rights active.
			return dto == null || dto.GrdInhalt.Contains(GruppenRechtevergabeInaktiv); // Wenn Daten nicht vorhanden sind, geht Alvedor davon aus, das Rechte auf Gruppenebene NICHT durchsucht werden.
		}, MemoryCacheRefresh).ConfigureAwait(false)).GetValueOrDefault();
		_logger.LogDebug("Verzeichnis-Gruppenrechte deaktiviert:{deaktiviert}", inaktiv);
		return inaktiv;
	}
	#endregion Private Methods
}
