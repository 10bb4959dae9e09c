/*
 * Pairs a staff number with the user id of that staff member.
 */
namespace Alvedor.Api.Service.Dto.Personal
{
    public class DtoPersonal
    {
        public int PersonalNr { get; set; }

        public string BenutzerId { get; set; }
    }
}
