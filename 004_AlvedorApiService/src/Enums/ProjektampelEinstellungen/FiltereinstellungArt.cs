namespace Alvedor.Api.Service.Enums.ProjektampelEinstellungen
{
    /// <summary>
    /// ProjektbezogeneFilter is 0, so an unset kind counts as database-wide rather than per user.
    /// </summary>
    public enum FiltereinstellungArt
    {
        /// <summary>
        /// Filter anhängig von der Datenbank. Ziel: Administrator
        /// </summary>
        ProjektbezogeneFilter,
        /// <summary>
        /// Filter anhängig von der Datenbank und Benutzer. Filter.AdministratorFilter sind nicht benutzerbezogen
        /// </summary>
        BenutzerbezogeneFilter
    }
}
