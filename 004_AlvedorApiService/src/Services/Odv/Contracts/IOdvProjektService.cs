using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Odv;

namespace Alvedor.Api.Service.Services.Odv.Contracts;

public interface IOdvProjektService
{
    /// <summary>
    /// The only synchronous member of this interface.
    /// </summary>
    DtoOdvProjektSetup GetSetup();

    /// <summary>
    /// Returns one project; the overload below returns a filtered list.
    /// </summary>
    Task<DtoProjekt> LoadAsync(string projektNr);

    /// <summary>
    /// Lädt die Projekte
    /// </summary>
    /// <param name="projektNr">Ist <see cref="string"/> leer, so erfolgt keine Filterung, ist ein Wert angegeben, so erfolgt eine Trefferliste die alle Projekte enthält wo der Filter NR oder PROJEKT mit dem Fragment beginnt  </param>
    /// <param name="projektStatus">Die Projekt mit den angegebenen Status</param>
    Task<IEnumerable<DtoProjekt>> LoadAsync(string projektNr, ProjektHauptstatus[] projektStatus, DateTime? beginn, DateTime? referenz);

    /// <summary>
    /// Lädt die Positionen eines Projektes.
    /// </summary>
    /// <param name="projektNr">Die Nummer des Projektes.</param>
    /// <returns>Die Positionen.</returns>
    Task<IEnumerable<DtoProjektPosition>> LoadPositionenAsync(string projektNr);
}
