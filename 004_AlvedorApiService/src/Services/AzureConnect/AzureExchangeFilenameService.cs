/*
 * Rejects file names that contain an acute accent, backtick, apostrophe or double quote. It throws
 * a data exception naming the first such character found.
 */
#region

using Alvedor.Api.Service.Services.AzureConnect.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Extensions.Logging;
using System.Linq;

#endregion

namespace Alvedor.Api.Service.Services.AzureConnect;

internal class AzureExchangeFilenameService : IAzureExchangeFilenameService
{
    private readonly ILogger<AzureExchangeFilenameService> _logger;

    public AzureExchangeFilenameService(ILogger<AzureExchangeFilenameService> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Checked in name order, so for "O'Neil`s.pdf" the apostrophe is reported, not the backtick.
    /// </summary>
    private readonly char[] _illegalChars = {'\u00b4', '`', '\'', '\"'};

    public void EnsureFilenameToInsertValid(string dateiname)
    {
        _logger.LogTrace("{Method} ({dateiname})", nameof(EnsureFilenameToInsertValid), dateiname);

        // Check for certain illegal characters
        foreach (var character in dateiname)
        {
            if (_illegalChars.Contains(character))
            {
                throw new AlvedorDataException($"Dateiname darf kein Sonderzeichen '{character}' enthalten!");
            }
        }
    }
}
