using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    /// <summary>
    /// Adds search type, lookup type and Bezugsziel to the common search fields of DtoSucheBase.
    /// </summary>
    public class DtoVorgangSucheBase : DtoSucheBase
    {
        public SucheType SucheType { get; set; }
        public LookupType LookupType { get; set; }
        public Bezugsziel Bezugsziel { get; set; }

        /// <summary>Zusätzliche Suchparameter einer Suche, z. B. "status" (Statuswerte durch ';' getrennt).</summary>
        public Dictionary<string, string> AdditionalSearchParams { get; set; }
    }
}
