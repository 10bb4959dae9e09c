/*
 * Appointment status with id, label and visibility flag.
 */
namespace Alvedor.Api.Service.Dto.Termin
{
    public class DtoTerminStatus
    {
        public int Id { get; set; }
        public string Bezeichnung { get; set; }
        public bool Anzeigen { get; set; }
    }
}
