using Alvedor.Api.Service.Dto.Odv;

namespace Alvedor.Api.Service.Services.Odv.Contracts;

/// <summary>
/// Passing a null literal binds to the DateTime? overload, because null does not convert to int.
/// </summary>
public interface IOdvPersonalService
{
    /// <summary>
    /// Lädt das Personal, welches zum angegebenen Zeitpunkt gültig ist. Ist das Datum <c>null</c>, so wird das aktuelle Datum verwendet.
    /// </summary>
    /// <param name="referenz">Ist das Datum <c>null</c>, so wird das aktuelle Datum verwendet.</param>
    /// <returns>Liste des gültigen Personals</returns>
    Task<IEnumerable<DtoPersonal>> LoadPersonalAsync(DateTime? referenz);

    /// <summary>
    /// Lädt das Personal anhand der anwenderspezifischen Personalnummer.
    /// </summary>
    /// <param name="personalNr">Anwenderspezifische Personalnummer des Personals.</param>
    Task<DtoPersonal> LoadPersonalAsync(int personalNr);
}
