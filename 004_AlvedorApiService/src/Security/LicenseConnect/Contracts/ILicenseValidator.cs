/*
 * Contract that reports as a bool whether an XML formatted license string is valid.
 */
using Alvedor.Api.Service.Security.LicenseConnect.Model;

namespace Alvedor.Api.Service.Security.LicenseConnect.Contracts
{
    public interface ILicenseValidator
    {
        bool IsValidLicense(string xmlFormattedLicense);
    }
}
