/*
 * Guards activity operations by loading a specific right through IRechtService and throwing
 * UnauthorizedAccessException when its granted level is below Schreiben. Each Ensure method logs
 * its call and returns normally when access is allowed, so callers use it as a precondition before
 * changing data. Two of the methods first compare an owner against the current user's
 * Anmeldekuerzel and skip the right check when the user is that owner.
 */
using System;
using System.Threading.Tasks;
using Alvedor.Api.Service.Dto.Recht;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Aktivitaet
{
    /// <inheritdoc />
    internal class AktivitatenRechtService : IAktivitatenRechtService
    {
        private readonly ILogger<AktivitatenRechtService> _logger;

        private readonly IRechtService _rechtService;

        private readonly IBenutzerContext _benutzerContext;

        ///<inheritdoc />
        public AktivitatenRechtService(
            ILogger<AktivitatenRechtService> logger,
            IRechtService rechtService,
            IBenutzerContext benutzerContext)
        {
            _logger = logger;
            _rechtService = rechtService;
            _benutzerContext = benutzerContext;
        }

        ///<inheritdoc />
        public async Task EnsureAktivitaetenWegDelegierenAsync(string vorherigerEigentuemer)
        {
            _logger.LogTrace("{Method} ({vorherigerEigentuemer})", nameof(EnsureAktivitaetenWegDelegierenAsync), vorherigerEigentuemer);

            // A null previous owner, or one equal to the current user, needs no delegation right.
            // This comparison is exact and case-sensitive, unlike the case-insensitive check in
            // EnsureAktivitaetenNichtEigeneSchreibenAsync.
            if (vorherigerEigentuemer == null || vorherigerEigentuemer == _benutzerContext.Anmeldekuerzel)
            {
                return;
            }

            // The is var pattern always matches. It only names the awaited result so its Level can
            // be compared in the same condition, and any level ordered below Schreiben throws.
            if (await _rechtService.LoadRechtByIdAsync(Recht.Aktivitaetenmanagement_WegDelegieren)
                    .ConfigureAwait(false) is var grantedRecht && grantedRecht.Level < Level.Schreiben)
            {
                throw new UnauthorizedAccessException();
            }
        }

        ///<inheritdoc />
        public async Task EnsureAktivitaetenNichtEigeneSchreibenAsync(string aktuellenEigentuemer)
        {
            _logger.LogTrace("{Method} ({aktuellenEigentuemer})", nameof(EnsureAktivitaetenNichtEigeneSchreibenAsync), aktuellenEigentuemer);

            // The comparison ignores case under the current culture. A null owner equals only a
            // null Anmeldekuerzel, so otherwise it falls through to the right check.
            if (string.Equals(aktuellenEigentuemer, _benutzerContext.Anmeldekuerzel, StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }

            if (await _rechtService.LoadRechtByIdAsync(Recht.Aktivitaetenmanagement_NichtEigene)
                    .ConfigureAwait(false) is var grantedRecht && grantedRecht.Level < Level.Schreiben)
            {
                throw new UnauthorizedAccessException();
            }
        }

        ///<inheritdoc />
        public async Task EnsureAktivitaetenSchreibenAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(EnsureAktivitaetenSchreibenAsync));

            // There is no owner shortcut here, so every caller needs Schreiben on the Aufruf
            // right.
            if (await _rechtService.LoadRechtByIdAsync(Recht.Aktivitaetenmanagement_Aufruf)
                    .ConfigureAwait(false) is var grantedRecht && grantedRecht.Level < Level.Schreiben)
            {
                throw new UnauthorizedAccessException();
            }
        }
    }
}
