namespace Alvedor.Api.Service.Services.Archiv.BezugSuche.Contracts
{
    /// <summary>
    /// Resolves Wartungsauftrag numbers to Anlagen numbers for archive references.
    /// </summary>
    public interface IBezugSucheWartungService
    {
        /// <summary>
        /// Löst den Wartungsauftrag zu der jeweiligen Anlage.
        /// </summary>
        /// <param name="wartungsauftragnummer">Wartungsauftrag Nr</param>
        /// <returns>Komma getrennte Auflistung der Anlagennummern</returns>
        Task<string> GetWartungAnlagenNummerAsync(string wartungsauftragnummer);
    }
}
