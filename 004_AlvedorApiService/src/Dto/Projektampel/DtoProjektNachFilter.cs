/*
 * Pairs a project number with a count of activities.
 */
namespace Alvedor.Api.Service.Dto.Projektampel
{
    public class DtoProjektNachFilter
    {
        public string ProjNr { get; set; }

        public int AnzahlAktivitaeten { get; set; }
    }
}
