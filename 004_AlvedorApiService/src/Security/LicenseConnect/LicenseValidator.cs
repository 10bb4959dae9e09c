/*
 * Checks only the shape of a license XML string, not its values: blank or unparsable text gives
 * false instead of an exception. The root must be named License and hold a non-blank LicenseKey, a
 * yyyy-MM-dd Expiration, an integer Updatenumber and a Customer element.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using Alvedor.Api.Service.Security.LicenseConnect.Contracts;

namespace Alvedor.Api.Service.Security.LicenseConnect;

/// <summary>
/// Prüft, ob eine Lizenz (XML) vollständig ist: Wurzel "License" mit Lizenzschlüssel, Ablaufdatum, Updatenummer und Kunde.
/// </summary>
public class LicenseValidator : ILicenseValidator
{
    public bool IsValidLicense(string xmlFormattedLicense)
    {
        if (string.IsNullOrWhiteSpace(xmlFormattedLicense))
        {
            return false;
        }

        XElement root;
        try
        {
            root = XDocument.Parse(xmlFormattedLicense).Root;
        }
        catch (XmlException)
        {
            return false;
        }

        // The root is matched by local name, but children by plain name. A default namespace on
        // the root therefore hides every child and gives false. A single-digit month or day also
        // fails the exact date format.
        return root?.Name.LocalName == "License"
            && !string.IsNullOrWhiteSpace((string)root.Element("LicenseKey"))
            && DateTime.TryParseExact((string)root.Element("Expiration"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _)
            && int.TryParse((string)root.Element("Updatenumber"), NumberStyles.Integer, CultureInfo.InvariantCulture, out _)
            && root.Element("Customer") != null;
    }
}
