using Alvedor.Api.Service.Dto.Projektampel;

namespace Alvedor.Api.Service.Services.Projektampel.Contracts;

/// <summary>
/// All members except GetSetup are asynchronous.
/// </summary>
public interface IProjektampelService
{
    /// <summary>
    /// Lädt alle Projekte, welche den Projektfilter erfüllen.
    /// </summary>
    /// <returns>Die Projekt mit ihren Aktivitäten.</returns>
    Task<IEnumerable<DtoProjektNachFilter>> LoadProjekteNachFilterAsync();

    /// <summary>
    /// Lädt die Daten eines Projektes mit allen Aktivitäten.
    /// </summary>
    /// <param name="projektNr">Die Nummer des Projektes.</param>
    /// <param name="projektFilter">Optionale Filtereinstellungen.</param>
    /// <returns>Das geladne Projekt mit den zugehörigen Aktivitäten.</returns>
    Task<DtoProjektampelProjekt> LoadProjektMitAktivitaetenAsync(string projektNr, DtoProjektFilter projektFilter = null);

    /// <summary>
    /// Lädt alle Benutzer, welche den Benutzerfilter erfüllen.
    /// </summary>
    /// <returns>Die Benutzer mit ihren Aktivitäten.</returns>
    Task<IEnumerable<DtoBenutzerNachFilter>> LoadBenutzerNachFilterAsync();

    /// <summary>
    /// Lädt die Daten eines Benutzers mit allen Aktivitäten.
    /// </summary>
    /// <param name="anmeldekuerzel">Das Anmeldekürzel des Benutzers.</param>
    /// <returns>Der geladene Benutzer mit den zugehörigen Aktivitäten.</returns>
    Task<DtoProjektampelBenutzer> LoadBenutzerMitAktivitaetenAsync(string anmeldekuerzel);

    /// <summary>
    /// Führt eine Suche über alle überhaupt relevanten Aktivitäten (ohne jegliche Einschränkungen) durch. Die innerhalb der Suche verwendeten Felder werden dabei individuell anhand der Mandanteneinstellungen gebildet. Dabei können nur Aktivitäten gefunden werden, die in den Mandanteneinstellungen auch vorgesehen sind bzw. die Key-Felder der jeweiligen Aktivität erhalten.
    /// </summary>
    /// <param name="searchTerm">Der zu suchende Begriff.</param>
    /// <returns>Die Suchergebnisse.</returns>
    Task<IEnumerable<DtoSearchResultProjektampel>> SearchAsync(string searchTerm);


    DtoProjektampelSetup GetSetup();
}
