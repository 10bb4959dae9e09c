namespace Alvedor.Api.Service.Enums.Vorgangsanzeige
{
    /// <summary>
    /// Kommt von der Webanwendung
    /// </summary>
    public enum VorgangArt
    {
        /// <summary>
        /// The explicit values 0 to 2 keep the numbers used by the web application stable.
        /// </summary>
        Projekt = 0,
        Regie = 1,
        Wartungsauftrag = 2
    }
}
