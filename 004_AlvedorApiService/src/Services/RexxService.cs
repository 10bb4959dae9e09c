/*
 * Gathers the data for setting up the Rexx link in one DTO: the users, the active staff and the
 * corresponding participants, loaded through the user and staff services.
 */
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services;

internal class RexxService : IRexxService
{
    private readonly ILogger<RexxService> _logger;
    private readonly IBenutzerService _benutzerService;
    private readonly IPersonalService _personalService;

    public RexxService(ILogger<RexxService> logger, IBenutzerService benutzerService, IPersonalService personalService)
    {
        _logger = logger;
        _benutzerService = benutzerService;
        _personalService = personalService;
    }

    /// <inheritdoc cref="IRexxService.GetSetupAsync"/>
    public async Task<DtoRexxSetup> GetSetupAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(GetSetupAsync));

        // The three loads run one after another, each awaited before the next starts, and a
        // failure in any of them ends the call without a partial result.
        var setup = new DtoRexxSetup
        {
            Benutzer = await _benutzerService.LoadBenutzerAsync(),
            AktivesPersonal = await _personalService.LoadAktivesPersonalAsync(),
            KorrespondierendeTeilnehmer = await _personalService.LoadKorrespondierendeTeilnehmerAsync()
        };

        return setup;
    }
}
