/*
 * Contract that turns an XML formatted license string into a License model.
 */
using Alvedor.Api.Service.Security.LicenseConnect.Model;

namespace Alvedor.Api.Service.Security.LicenseConnect.Contracts
{
    public interface ILicenseParser
    {
        License Parse(string xmlFormattedLicense);
    }
}
