/*
 * Enforces maintenance rights at three required levels: Lesen, Schreiben and Loeschen. Each method
 * loads the given right, which defaults to Wartung_Allgemein, and throws
 * UnauthorizedAccessException when the granted level is ordered below the required one. Otherwise
 * it returns normally, so callers await it before the guarded operation.
 */
using System;
using System.Threading.Tasks;
using Alvedor.Api.Service.Dto.Recht;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;

namespace Alvedor.Api.Service.Services.Wartungswesen
{
    /// <inheritdoc />
    internal class WartungRechtService : IWartungRechtService
    {
        private readonly IRechtService _rechtService;

        ///<inheritdoc />
        public WartungRechtService(IRechtService rechtService)
        {
            _rechtService = rechtService;
        }

        ///<inheritdoc />
        public async Task EnsureLeseZugriffAsync(Recht recht = Recht.Wartung_Allgemein)
        {
            // Reading requires at least Lesen on the given right.
            if (await _rechtService.LoadRechtByIdAsync(recht).ConfigureAwait(false) is var grantedRecht && grantedRecht.Level < Level.Lesen)
            {
                throw new UnauthorizedAccessException();
            }
        }

        ///<inheritdoc />
        public async Task EnsureSchreibZugriffAsync(Recht recht = Recht.Wartung_Allgemein)
        {
            // Writing requires at least Schreiben.
            if (await _rechtService.LoadRechtByIdAsync(recht).ConfigureAwait(false) is var grantedRecht && grantedRecht.Level < Level.Schreiben)
            {
                throw new UnauthorizedAccessException();
            }
        }

        ///<inheritdoc />
        public async Task EnsureLoeschZugriffAsync(Recht recht = Recht.Wartung_Allgemein)
        {
            // Deleting requires at least Loeschen.
            if (await _rechtService.LoadRechtByIdAsync(recht).ConfigureAwait(false) is var grantedRecht && grantedRecht.Level < Level.Loeschen)
            {
                throw new UnauthorizedAccessException();
            }
        }
    }
}
