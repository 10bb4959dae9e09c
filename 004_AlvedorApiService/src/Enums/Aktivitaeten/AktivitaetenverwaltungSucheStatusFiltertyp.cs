using System.ComponentModel.DataAnnotations;

namespace Alvedor.Api.Service.Enums.Aktivitaeten
{
    /// <summary>
    /// Kommt von AktivitaetenDevExGridRows.ssf - Werte müssen im Sinne Abwärtskompatibilät bleiben
    /// </summary>
    public enum AktivitaetenverwaltungSucheStatusFiltertyp
    {
        /// <summary>
        /// The explicit numbers keep 0 to 2 fixed under reordering. Alle has no Display name.
        /// </summary>
        Alle = 0,
        [Display(Name = "Offene Aktivitäten")]
        Offen = 1,
        [Display(Name = "Erledigte Aktivitäten")]
        Erledigt = 2
    }
}
