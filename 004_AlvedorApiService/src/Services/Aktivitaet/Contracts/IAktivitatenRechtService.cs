using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Aktivitaet.Contracts
{
    /// <summary>
    /// Each check returns no value: success is completion of the task, denial is an exception.
    /// Callers must await the task before storing changes, since an unawaited check lets the save
    /// run whatever the outcome. WegDelegieren takes the previous owner, NichtEigene the current
    /// one.
    /// </summary>
    public interface IAktivitatenRechtService
    {
        /// <summary>
        /// Prüft anhand des Rechts „Server\Aktivitaeten weg Delegieren“, ob die aktuelle Aktivität wegdelegiert werden darf
        /// </summary>
        /// <param name="vorherigerEigentuemer">Sachbearbeiter der Aktivität vor den Zuweisung eines anderem Mitarbeiter</param>
        /// <exception cref="AlvedorApiForbiddenException">Die Änderungen dürfen nicht gespeichert werden</exception>
        /// <exception cref="AlvedorApiNotFoundException">Besteht nicht der Zugriff auf den Vorgang</exception>
        Task EnsureAktivitaetenWegDelegierenAsync(string vorherigerEigentuemer);

        /// <summary>
        /// Prüft anhand des Recht „Server\Aktivitaeten nicht eigene ändern“, ob der aktuelle Sachbearbeiter geändert werden darf
        /// </summary>
        /// <param name="aktuellenEigentuemer">Der der die Aktivität ausführen soll</param>
        /// <exception cref="AlvedorApiForbiddenException">Die Änderungen dürfen nicht gespeichert werden</exception>
        /// <exception cref="AlvedorApiNotFoundException">Besteht nicht der Zugriff auf den Vorgang</exception>
        Task EnsureAktivitaetenNichtEigeneSchreibenAsync(string aktuellenEigentuemer);

        /// <summary>
        /// Prüft, ob Berechtigung zum Erstelllen einer neuen Aktivität besteht
        /// </summary>
        /// <exception cref="AlvedorApiForbiddenException">Die Änderungen dürfen nicht gespeichert werden</exception>
        /// <exception cref="AlvedorApiNotFoundException">Besteht nicht der Zugriff auf den Vorgang</exception>
        Task EnsureAktivitaetenSchreibenAsync();
    }
}
