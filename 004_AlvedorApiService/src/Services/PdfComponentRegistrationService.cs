/*
 * Sends a key-assignment request to a fixed remote registration endpoint. It first asks the token
 * connector for an access token limited to one scope, then posts the request with that token and
 * returns the typed response from the HTTP connector.
 */
using Alvedor.Api.Service.Dto.PdfComponentRegistration;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Web.Contracts;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services;

internal class PdfComponentRegistrationService : IPdfComponentRegistrationService
{
	private readonly ILogger<PdfComponentRegistrationService> _logger;
	private readonly IKeycloakConnector _keycloakConnector;
	private readonly IHttpConnect _httpConnect;

	/// <summary>
	/// This scope is passed to the token request, so the token it returns is the one sent along
	/// with the POST to RegisterUri.
	/// </summary>
	private const string Scopes = "pdfregistrationapi";
	private const string RegisterUri = "https://identity.vendor.example/relay/pdf-registration/api/PdfRegistration/Register";

	public PdfComponentRegistrationService(ILogger<PdfComponentRegistrationService> logger, IKeycloakConnector keycloakConnector, IHttpConnect httpConnect)
	{
		_logger = logger;
		_keycloakConnector = keycloakConnector;
		_httpConnect = httpConnect;
	}
	public async Task<DtoAssignKeyResponse> RegisterPdfComponentAsync(DtoAssignKeyRequest request)
	{
		_logger.LogTrace("{Method} ({request})", nameof(RegisterPdfComponentAsync), request);

		// The token is obtained before the POST because the POST needs it; any failure here stops
		// the call before the request is sent.
		var accessToken = await _keycloakConnector.GetHardwareparameterTokenAsync(Scopes);
		return await _httpConnect.PostAndReceiveAsync<DtoAssignKeyRequest, DtoAssignKeyResponse>(RegisterUri, accessToken, request);
	}
}
