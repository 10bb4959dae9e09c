/*
 * Filter criteria for a user group view: whether completed activities count, an optional day
 * window, activity kinds (an empty array by default, never null initially) and an optional user
 * group id.
 */
namespace Alvedor.Api.Service.Dto.Projektampel
{
    public class DtoBenutzergruppenFilter
    {
        public bool AktivitaetMitErledigt { get; set; }
        public int? AktivitaetInnerhalbTage { get; set; }
        public int[] Aktivitaetenarten { get; set; } = new int[] { };
        public int? Benutzergruppe { get; set; }

    }
}
