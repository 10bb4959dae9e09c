namespace Alvedor.Api.Service.Enums.Wartungswesen
{
    public enum LogbuchEintragArt
    {
        /// <summary>
        /// aktWart_Auftr
        /// </summary>
        Auftrag = 0,

        /// <summary>
        /// de_aktivitaeten (Meldung)
        /// </summary>
        Aktivitaet = 1,

        /// <summary>
        /// Third entry kind; values run 0 to 2 without gaps.
        /// </summary>
        Messdatensatz = 2
    }
}
