using System.Collections.Generic;
using System.Xml.Serialization;

namespace Alvedor.Api.Service.Security.LicenseConnect.Model;

/// <summary>
/// Ein lizenziertes Programmmodul (Namen siehe LicenseModuleNames) und die Benutzer, denen es zugeordnet ist.
/// </summary>
public class LicenseModule
{
    /// <summary>
    /// The name is read from the Name attribute of the Module element.
    /// </summary>
    [XmlAttribute]
    public string Name { get; set; }

    /// <summary>
    /// Repeated User elements sit directly under Module, with no wrapper element.
    /// </summary>
    [XmlElement("User")]
    public List<string> Users { get; set; } = new List<string>();
}
