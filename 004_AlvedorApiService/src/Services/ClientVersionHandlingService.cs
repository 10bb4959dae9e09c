/*
 * Classifies the version text a client sends in a request header into one of three results.
 * Unparsable text gives NoInformation, and a version that the version service reports as older
 * than the local one gives ClientVersionFailed. Anything else is Valid.
 */
using Alvedor.Api.Service.Enums;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Logging;
using System;

namespace Alvedor.Api.Service.Services;

internal class ClientVersionHandlingService(
    ILogger<ClientVersionHandlingService> logger,
    IVersionService versionService)
    : IClientVersionHandlingService
{
    private readonly ILogger<ClientVersionHandlingService> _logger = logger;

    private readonly IVersionService _versionService = versionService;

    public ValidateVersionHeaderResult ValidateVersionHeaderInfos(string clientVersionText)
    {
        _logger.LogTrace("{Method} ({clientVersionText})", nameof(ValidateVersionHeaderInfos), clientVersionText);
        // Version.TryParse needs two to four dot-separated numeric parts, so null, "abc" or a bare
        // "5" all fail here, while "5.1" parses.
        var isValidVersion = Version.TryParse(clientVersionText, out Version clientVersion);

        if (!isValidVersion)
        {
            return ValidateVersionHeaderResult.NoInformation;
        }

        if (isValidVersion && _versionService.IsSmallerThanLocalVerion(clientVersion!))
        {
            return ValidateVersionHeaderResult.ClientVersionFailed;
        }

        return ValidateVersionHeaderResult.Valid;
    }
}
