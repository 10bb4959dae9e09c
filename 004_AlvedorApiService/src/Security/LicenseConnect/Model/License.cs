using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Alvedor.Api.Service.Security.LicenseConnect.Model;

/// <summary>
/// Die Lizenz des Kunden, wie der Lizenzserver sie liefert.
/// </summary>
[XmlRoot("License")]
public class License
{
    /// <summary>Lizenzschlüssel (Seriennummer)</summary>
    public string LicenseKey { get; set; }

    /// <summary>
    /// This is an xsd:date without a time part, in the same yyyy-MM-dd form the validator requires.
    /// </summary>
    [XmlElement(DataType = "date")]
    public DateTime Expiration { get; set; }

    public int Updatenumber { get; set; }

    /// <summary>Hardwareparameter, mit denen sich der Server beim Identity-Server anmeldet</summary>
    public string HardwareParamsExtended { get; set; }

    /// <summary>
    /// LicenseValidator requires this element to be present before parsing.
    /// </summary>
    public Customer Customer { get; set; }

    /// <summary>Lizenzierte Programmmodule mit ihren Benutzern</summary>
    [XmlArray("Modules")]
    [XmlArrayItem("Module")]
    public List<LicenseModule> Modules { get; set; } = new List<LicenseModule>();
}
