/*
 * Deserializes checked license XML into a License through one shared XmlSerializer, built once for
 * the type. Malformed XML or a mismatched root element makes Deserialize throw an
 * InvalidOperationException.
 */
using System.IO;
using System.Xml.Serialization;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;
using Alvedor.Api.Service.Security.LicenseConnect.Model;

namespace Alvedor.Api.Service.Security.LicenseConnect;

/// <summary>
/// Liest eine geprüfte Lizenz (XML) in ein <see cref="License"/>.
/// </summary>
public class LicenseParser : ILicenseParser
{
    private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(License));

    public License Parse(string xmlFormattedLicense)
    {
        using (var reader = new StringReader(xmlFormattedLicense))
        {
            return (License)Serializer.Deserialize(reader);
        }
    }
}
