/*
 * Appointment type; HintergrundFarbeRgb is recomputed on every read from the stored color code, so
 * it always follows HintergrundFarbe.
 */
using Alvedor.Api.Service.Extensions;

namespace Alvedor.Api.Service.Dto.Termin
{
    public class DtoTerminTyp
    {
        public int Id { get; set; }
        public string Bezeichnung { get; set; }
        public int? HintergrundFarbe { get; set; }
        public int[] HintergrundFarbeRgb => HintergrundFarbe.ConvertColorCode();
        public bool Anzeigen { get; set; }
    }
}
