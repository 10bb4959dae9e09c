/*
 * Assembly-order hit built on the process base, so it also carries delivery and billing addresses.
 * Its LookupType is Montageauftrag.
 */
using Alvedor.Api.Service.Enums.Vorgangssuche;

namespace Alvedor.Api.Service.Dto.Vorgangssuche
{
    public class DtoVorgangSucheErgebnisMontageauftrag : DtoVorgangSucheErgebnisVorgangBase
    {
        public DtoVorgangSucheErgebnisMontageauftrag() : base(LookupType.Montageauftrag)
        {
        }

        public string ZuVorgang { get; set; }
    }
}
