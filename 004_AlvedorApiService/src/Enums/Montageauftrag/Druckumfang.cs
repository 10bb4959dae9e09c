namespace Alvedor.Api.Service.Enums.Montageauftrag
{
    /// <summary>
    /// Kommt von MontageauftragDruckSetting
    /// </summary>
    public enum Druckumfang
    {
        /// <summary>
        /// Keine is 0 and is therefore the default of an unset setting.
        /// </summary>
        Keine,
        Alle,
        VonBis
    }
}
