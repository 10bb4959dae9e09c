/*
 * Combines the license adapter, validator and parser into one call. It loads the license text,
 * throws an InvalidOperationException if the validator rejects it, and only then deserializes it.
 * The hardware-parameter token requests call this each time, so the license is reloaded and
 * checked again for each of them.
 */
using System;
using System.Threading.Tasks;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Model;

namespace Alvedor.Api.Service.Security.LicenseConnect;

/// <summary>
/// Holt die Lizenz vom Lizenzserver, prüft und liest sie. Ohne gültige Lizenz wird eine <see cref="InvalidOperationException"/> geworfen.
/// </summary>
public class LicenseConnector : ILicenseConnector
{
    private readonly ILicenseAdapter _licenseAdapter;
    private readonly ILicenseValidator _licenseValidator;
    private readonly ILicenseParser _licenseParser;

    public LicenseConnector(ILicenseAdapter licenseAdapter, ILicenseValidator licenseValidator, ILicenseParser licenseParser)
    {
        _licenseAdapter = licenseAdapter;
        _licenseValidator = licenseValidator;
        _licenseParser = licenseParser;
    }

    public async Task<License> GetLicenseAsync()
    {
        string xmlFormattedLicense = await _licenseAdapter.LoadLicenseAsync().ConfigureAwait(false);
        // Validation runs on the raw text, so the parser never sees a license that failed the
        // check.
        if (!_licenseValidator.IsValidLicense(xmlFormattedLicense))
        {
            throw new InvalidOperationException("Die Lizenz des Lizenzservers ist ungültig.");
        }

        return _licenseParser.Parse(xmlFormattedLicense);
    }
}
