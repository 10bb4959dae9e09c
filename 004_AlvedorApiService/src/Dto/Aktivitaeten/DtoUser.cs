/*
 * User reference by BenutzerId with an optional UserArt.
 */
using Alvedor.Api.Model.Values.Aktivitaet;

namespace Alvedor.Api.Service.Dto.Aktivitaeten
{
    public class DtoUser
    {
        public string BenutzerId { get; set; }
        public UserArt? Art { get; set; }
    }
}
