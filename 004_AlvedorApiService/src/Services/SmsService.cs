/*
 * Sends SMS messages through the LorneLio web service and reads the remaining message credit. The
 * account and password come from one general setting, the sender from the message or a per-user
 * setting, and the current user's login short name goes along with each send. SendSmsAsync checks
 * the SmsVersand right at level Verändern before any setting or remote call, then checks the
 * credit, resolves the sender and sends. A missing setting, too little credit or a rejected send
 * ends in AlvedorInvalidOperationException.
 */
using LorneLio;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services;

internal class SmsService : ISmsService
{
    private const string GrdSettingsKey = "WebPortalAccount"; //kontoname;passwort
    /// <summary>
    /// Per-user setting with the default sender, looked up by login short name and mandant.
    /// </summary>
    private const string AbsenderSettingsKey = "SMSAbs";
    private readonly ILogger<SmsService> _logger;
    private readonly ILorneLioClient _lorneLioClient;
    private readonly IGrunddatenService _grunddatenService;
    private readonly IRechtService _rechtService;
    private readonly IBenutzerContext _benutzerContext;
    private readonly SmsServiceOptions _smsServiceOptions;

    public SmsService(
        ILogger<SmsService> logger,
        ILorneLioClient lorneLioClient,
        IGrunddatenService grunddatenService,
        IRechtService rechtService,
        IBenutzerContext benutzerContext,
        IOptions<SmsServiceOptions> smsServiceOptions)
    {
        _logger = logger;
        _lorneLioClient = lorneLioClient;
        _grunddatenService = grunddatenService;
        _rechtService = rechtService;
        _benutzerContext = benutzerContext;
        // Options are read once here, so the Laendervorwahl stays fixed for the lifetime of this
        // instance.
        _smsServiceOptions = smsServiceOptions.Value;
    }

    /// <inheritdoc cref="ISmsService.SendSmsAsync"/>
    public async Task SendSmsAsync(DtoSms sms)
    {
        _logger.LogTrace("{Method} ({@sms})", nameof(SendSmsAsync), sms);
        // The right check comes first, so a caller without the right never causes a settings read
        // or a web call.
        await _rechtService.EnsureZugriffAsync(Recht.SmsVersand, RechtLevel.Verändern);

        var (account, passwort) = await LoadEinstellungenAsync();

        // A separate web call; a credit of 0 or less stops before the send request is made.
        if (await LoadAktuellesGuthabenAsync(account, passwort) < 1)
        {
            throw new AlvedorInvalidOperationException("Das aktuelle Guthaben ist zu gering.");
        }

        var absender = await LoadAbsenderAsync(sms.AbweichenderAbsender);

        // The receiver goes through NormalizeEmpfaenger with the configured Laendervorwahl; the
        // counter, id, status and time fields go out as zero or empty.
        var result = await _lorneLioClient.SendTextSMSAsync(new SendTextSMSRequest(
            new SendTextSMSRequestBody
            {
                BnwinUser = _benutzerContext.Anmeldekuerzel,
                Passwort = passwort,
                countMsg = 0,
                getID = string.Empty,
                getLimit = 0,
                WebUser = account,
                msg = sms.Nachricht,
                receiver = sms.NormalizeEmpfaenger(_smsServiceOptions.Laendervorwahl),
                sender = absender,
                status = string.Empty,
                Zeitpunkt = string.Empty
            }));

        // A false result becomes an exception carrying the status text the service returned.
        if (!result.Body.SendTextSMSResult)
        {
            throw new AlvedorInvalidOperationException(result.Body.status);
        }
    }

    /// <inheritdoc cref="ISmsService.LoadAktuellesGuthabenAsync()"/>
    public async Task<int> LoadAktuellesGuthabenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadAktuellesGuthabenAsync));

        var (account, passwort) = await LoadEinstellungenAsync();
        // Resolves the stored credentials and delegates to the private overload.
        return await LoadAktuellesGuthabenAsync(account, passwort);
    }

    private async Task<int> LoadAktuellesGuthabenAsync(string account, string passwort)
    {
        // The password is logged only as a placeholder.
        _logger.LogTrace("{Method} ({account}, {passwort})", nameof(LoadAktuellesGuthabenAsync), account, TextConstants.SensitiveContentBlocked);

        var guthaben = await _lorneLioClient.getKontingentAsync(new getKontingentRequest
        { Body = new getKontingentRequestBody { Message = string.Empty, Passwort = passwort, WebUser = account } });

        return guthaben.Body.getKontingentResult;
    }

    private async Task<(string account, string passwort)> LoadEinstellungenAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadEinstellungenAsync));
        // Only the entry whose GrdNummer equals the key is used, whatever else the load returns.
        var allgemein = (await _grunddatenService.LoadAllgemeinAsync(GrdSettingsKey))
            .FirstOrDefault(g => g.GrdNummer == GrdSettingsKey);

        if (allgemein is null || string.IsNullOrEmpty(allgemein.GrdInhalt))
        {
            throw new AlvedorInvalidOperationException("Grunddaten fuer den SMS-Versand wurden nicht gesetzt.");
        }

        // Split on ';': "acc;pw" gives ("acc", "pw"); a value with no ';' makes index 1 throw
        // IndexOutOfRangeException, and text after a second ';' is dropped.
        return (allgemein.GrdInhalt.Split(";")[0], allgemein.GrdInhalt.Split(";")[1]);
    }

    private async Task<string> LoadAbsenderAsync(string abweichenderAbsender = null)
    {
        _logger.LogTrace("{Method} ({abweichenderAbsender})", nameof(LoadAbsenderAsync), abweichenderAbsender);

        // A non-empty sender given with the message wins and skips the settings lookup.
        if (!string.IsNullOrEmpty(abweichenderAbsender))
        {
            return abweichenderAbsender;
        }

        var benutzerAbsender = await _grunddatenService.LoadBenutzerbezogenAsync(AbsenderSettingsKey, _benutzerContext.Anmeldekuerzel, _benutzerContext.Mandant);

        // Without a stored, non-empty per-user sender the send cannot go ahead.
        if (benutzerAbsender is null || string.IsNullOrEmpty(benutzerAbsender.GrdInhalt))
        {
            throw new AlvedorInvalidOperationException("Absender fuer den SMS-Versand wurde nicht gesetzt oder angegeben.");
        }

        return benutzerAbsender.GrdInhalt;
    }
}
