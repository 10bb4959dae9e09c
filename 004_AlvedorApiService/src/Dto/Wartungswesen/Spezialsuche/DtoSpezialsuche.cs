/*
 * Request for Spezialsuche. Only LookupType and Suchbegriff are public; Begriffe and Filter are
 * internal, so code inside this assembly can set and read them, while other assemblies cannot.
 */
using Alvedor.Api.Service.Enums.Wartungswesen.Spezialsuche;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Wartungswesen.Spezialsuche;

public class DtoSpezialsuche
{
    public LookupType LookupType { get; set; }
    public string Suchbegriff { get; set; }

    internal IEnumerable<string> Begriffe { get; set; }
    internal IEnumerable<DtoSpezialsucheFilter> Filter { get; set; }
}

public class DtoSpezialsucheFilter
{
    public string Type { get; set; }
    public string Wert { get; set; }
}
