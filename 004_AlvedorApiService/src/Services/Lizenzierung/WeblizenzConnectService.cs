/*
 * Forwards user, account, client, shopping cart and license-mapping operations to a remote
 * licensing REST API over HTTP, sending a bearer token with every request. Each public method
 * first gets a fresh token from GetBearerTokenAsync and most then need the address code from
 * LoadAdresskuerzelAsync, which goes into the query string. The address code is cached in a static
 * field, so all instances in the process share it once it has been fetched; the license key from
 * the license connector is used to look it up and is also sent with the mapping calls.
 */
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Benutzer;
using Alvedor.Api.Service.Dto.Infocenter;
using Alvedor.Api.Service.Dto.Lizenzierung;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Lizenzierung.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Web.Contracts;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Lizenzierung;

internal class WeblizenzConnectService : IWeblizenzConnectService
{
	private readonly ILogger<WeblizenzConnectService>	_logger;
	private readonly ILicenseConnector						_licenseConnector;
	private readonly IHttpConnect									_httpConnect;
	private readonly IKeycloakConnector						_keycloakConnector;
	private readonly IBenutzerService							_benutzerService;

	private readonly string																_bnInfocenterConnectorApiBaseUrl;

	/// <summary>
	/// Static, so the first non-empty address code fetched is reused by every instance for the rest
	/// of the process lifetime and is never refreshed.
	/// </summary>
	private static string?																_adresskuerzel;

	public WeblizenzConnectService(
		ILogger<WeblizenzConnectService> logger,
		ILicenseConnector licenseConnector,
		IHttpConnect httpConnect,
		IKeycloakConnector keycloakConnector,
		IBenutzerService benutzerService)
	{
		_logger = logger;
		_licenseConnector = licenseConnector;
		_httpConnect = httpConnect;
		_keycloakConnector = keycloakConnector;
		_benutzerService = benutzerService;

		_bnInfocenterConnectorApiBaseUrl = "https://pwaidentity.example/relay/Bninfocenter-Connector/api/";
	}

	#region Infocenter

	/// <inheritdoc />
	public async Task DeleteBnInfocenterUserAsync(string username)
	{
		_logger.LogTrace("{Method} ({username})", nameof(DeleteBnInfocenterUserAsync), username);

		var apiToken = await GetBearerTokenAsync();
		await _httpConnect.DeleteAsync($"{_bnInfocenterConnectorApiBaseUrl}api/LicenseUi/RemoveUser?username={username}", apiToken);
	}

	/// <inheritdoc />
	public async Task SaveBnInfocenterUserAsync(DtoInfocenterUser infocenterUser)
	{
		_logger.LogTrace("{Method} ({@infocenterUser})", nameof(SaveBnInfocenterUserAsync), infocenterUser);

		var apiToken = await GetBearerTokenAsync();
		// Called without the token, so on a cache miss LoadAdresskuerzelAsync requests a second
		// token; the Weblizenz methods pass theirs along to avoid that.
		var adresskuerzel = await LoadAdresskuerzelAsync();

		await _httpConnect.PostAsync(
			$"{_bnInfocenterConnectorApiBaseUrl}api/LicenseUi/SaveUser?adresskuerzel={adresskuerzel.Value}&firmenUsername={infocenterUser.FirmenAccount}",
			apiToken,
			infocenterUser);
	}

	/// <inheritdoc />
	public async Task<DtoValue> ResetBnInfocenterUserAsync(string username)
	{
		_logger.LogTrace("{Method} ({username})", nameof(ResetBnInfocenterUserAsync), username);

		var apiToken = await GetBearerTokenAsync();
		// The new password is whatever string the remote endpoint returns, wrapped in a DtoValue
		// unchanged.
		var password = await _httpConnect.GetAsync<string>($"{_bnInfocenterConnectorApiBaseUrl}api/LicenseUi/ResetPassword?user={username}", apiToken);
		return new DtoValue { Value = password };
	}

	/// <inheritdoc />
	public async Task UnlockBnInfocenterUserAsync(string username)

	{
		_logger.LogTrace("{Method} ({username})", nameof(UnlockBnInfocenterUserAsync), username);

		var apiToken = await GetBearerTokenAsync();
		// The username goes in the request body here, while the other user calls put it in the
		// query string.
		await _httpConnect.PostAsync($"{_bnInfocenterConnectorApiBaseUrl}api/LicenseUi/UnlockUser", apiToken, username);
	}

	/// <inheritdoc />
	public async Task<bool> CheckUsernameExistsAsync(string username)
	{
		_logger.LogTrace("{Method} ({username})", nameof(CheckUsernameExistsAsync), username);

		var apiToken = await GetBearerTokenAsync();

		return await _httpConnect.GetAsync<bool>($"{_bnInfocenterConnectorApiBaseUrl}api/LicenseUi/UsernameExists?username={username}", apiToken);
	}

	/// <inheritdoc />
	public async Task<IEnumerable<DtoInfocenterUser>> LoadBnInfocenterAccountsAsync()
	{
		_logger.LogTrace("{Method} ()", nameof(LoadBnInfocenterAccountsAsync));

		var apiToken = await GetBearerTokenAsync();
		var adresskuerzel = await LoadAdresskuerzelAsync();

		return await _httpConnect.GetAsync<IEnumerable<DtoInfocenterUser>>(
			$"{_bnInfocenterConnectorApiBaseUrl}api/LicenseUi/GetInfocenterAccounts?adresskuerzel={adresskuerzel.Value}",
			apiToken);
	}

	/// <inheritdoc />
	public async Task<IEnumerable<string>> LoadMandantenAsync()
	{
		_logger.LogTrace("{Method} ()", nameof(LoadMandantenAsync));

		var apiToken = await GetBearerTokenAsync();
		var adresskuerzel = await LoadAdresskuerzelAsync();
		return await _httpConnect.GetAsync<IEnumerable<string>>(
			$"{_bnInfocenterConnectorApiBaseUrl}api/LicenseUi/GetMandanten?adresskuerzel={adresskuerzel.Value}",
			apiToken);
	}

	#endregion

	#region Weblizenz

	/// <inheritdoc />
	public async Task ProcessWarenkorb(DtoLizenzWarenkorb warenkorb)
	{
		_logger.LogTrace("{Method} ({@warenkorb})", nameof(ProcessWarenkorb), warenkorb);

		var apiToken = await GetBearerTokenAsync();
		var adresskuerzel = await LoadAdresskuerzelAsync(apiToken);

		// Hier Aufruf der REST-API der Lizenzierung
		await _httpConnect.PostAsync($"{_bnInfocenterConnectorApiBaseUrl}api/LicenseUi/ProcessWarenkorb?adresskuerzel={adresskuerzel.Value}", apiToken, warenkorb);
	}

	/// <inheritdoc />
	public async Task<IEnumerable<DtoPwa>> LoadAppDatenAsync()
	{
		_logger.LogTrace("{Method} ()", nameof(LoadAppDatenAsync));

		var apiToken = await GetBearerTokenAsync();
		var adresskuerzel = await LoadAdresskuerzelAsync(apiToken);

		// Hier Aufruf der REST-API der Lizenzierung
		return await _httpConnect.GetAsync<IEnumerable<DtoPwa>>($"{_bnInfocenterConnectorApiBaseUrl}api/LicenseUi/LoadAppDaten?adresskuerzel={adresskuerzel.Value}", apiToken);
	}

	/// <inheritdoc />
	public async Task<List<DtoBundle>> LoadBundleDefinitionenAsync()
	{
		_logger.LogTrace("{Method} ()", nameof(LoadBundleDefinitionenAsync));

		var apiToken = await GetBearerTokenAsync();
		var adresskuerzel = await LoadAdresskuerzelAsync(apiToken);

		// Hier Aufruf der REST-API der Lizenzierung
		return await _httpConnect.GetAsync<List<DtoBundle>>($"{_bnInfocenterConnectorApiBaseUrl}api/LicenseUi/LoadBundleDefinitionen?adresskuerzel={adresskuerzel.Value}", apiToken);
	}

	/// <inheritdoc />
	public async Task<IEnumerable<DtoLizenzUserMapping>> LoadLizenzUserMappingAsync()
	{
		_logger.LogTrace("{Method} ()", nameof(LoadLizenzUserMappingAsync));

		var apiToken = await GetBearerTokenAsync();
		var adresskuerzel = await LoadAdresskuerzelAsync(apiToken);

		var license = await _licenseConnector.GetLicenseAsync();

		// Hier Aufruf der REST-API der Lizenzierung
		return await _httpConnect
			.GetAsync<IEnumerable<DtoLizenzUserMapping>>(
				$"{_bnInfocenterConnectorApiBaseUrl}api/LicenseUi/LoadLizenzUserMapping?adresskuerzel={adresskuerzel.Value}&licenseKey={license.LicenseKey}",
				apiToken);
	}

	/// <inheritdoc />
	public async Task UpdateLizenzUserMappingAsync(List<DtoLizenzUserMapping> lizenzUserMapping)
	{
		_logger.LogTrace("{Method} ({@lizenzUserMapping})", nameof(UpdateLizenzUserMappingAsync), lizenzUserMapping);

		var apiToken = await GetBearerTokenAsync();
		var adresskuerzel = await LoadAdresskuerzelAsync(apiToken);

		var license = await _licenseConnector.GetLicenseAsync();

		// Entries in each mapping's UserList whose Anmeldekuerzel matches no locally loaded user
		// are dropped. This changes the caller's objects in place before they are posted. Example:
		// with local users A and B, a list of A and C becomes just A.
		var benutzerList = await _benutzerService.LoadBenutzerAsync();
		IEnumerable<DtoBenutzer> benutzer = benutzerList;
		foreach (var mapping in lizenzUserMapping)
		{
			mapping.UserList = mapping.UserList.Where(user => benutzer.Any(b => b.Anmeldekuerzel == user.Anmeldekuerzel)).ToList();
		}

		// Hier Aufruf der REST-API der Lizenzierung
		await _httpConnect
			.PostAsync(
				$"{_bnInfocenterConnectorApiBaseUrl}api/LicenseUi/UpdateLizenzUserMapping?adresskuerzel={adresskuerzel.Value}&licenseKey={license.LicenseKey}",
				apiToken,
				lizenzUserMapping);
	}

	/// <inheritdoc />
	public async Task<DtoValue> LoadAdresskuerzelAsync(string? apiToken = null)
	{
		// The token is never written to the log; a placeholder constant is logged in its place.
		_logger.LogTrace("{Method} ({apiToken})", nameof(LoadAdresskuerzelAsync), TextConstants.SensitiveContentBlocked);

		// An empty or null cached value counts as a miss, so an empty result from the server is
		// fetched again on every call rather than being cached.
		if (string.IsNullOrEmpty(_adresskuerzel) == false)
		{
			return new DtoValue { Value = _adresskuerzel };
		}

		var license = await _licenseConnector.GetLicenseAsync();

		if (string.IsNullOrEmpty(apiToken))
		{
			apiToken = await GetBearerTokenAsync();
		}

		var adresskuerzelResult = await _httpConnect.GetStringAsync($"{_bnInfocenterConnectorApiBaseUrl}api/LicenseUi/GetAdresskuerzel/?licenseSerial={license.LicenseKey}", apiToken);
		var dtoAdresskuerzel = new DtoValue
		{
			Value = adresskuerzelResult.Replace("\"", "")
		};

		_adresskuerzel = dtoAdresskuerzel.Value;
		return dtoAdresskuerzel;
	}

	/// <summary>
	/// Nothing is cached here: every call asks the connector for a token, using the fixed client
	/// name that is passed in.
	/// </summary>
	private Task<string?> GetBearerTokenAsync()
	{
		return _keycloakConnector.GetHardwareparameterTokenAsync("licenseuiapi");
	}

	#endregion
}
