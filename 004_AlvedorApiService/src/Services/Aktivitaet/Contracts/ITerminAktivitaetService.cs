using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Termin;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Aktivitaet.Contracts
{
    /// <summary>
    /// Keeps the Termin of an activity in step with changes to its status, subject, times, owner,
    /// participants and art. Each Aktualisiere method takes the activity's properties and either
    /// sets the value on a new Termin or updates the existing one. The Teilnehmer method instead
    /// takes a nullable terminId and a terminAnlegen flag, so it works without
    /// DtoAktivitaetProperties.
    /// </summary>
    public interface ITerminAktivitaetService
    {
        /// <summary>
        /// Setze neuen Termin-Status bzw. aktualisiere bestehenden Termin
        /// </summary>
        Task AktualisiereTerminStatusAsync(DtoAktivitaetProperties aktivitaet, AktivitaetStatus? status);

        /// <summary>
        /// Setze neuen Termin-Betreff bzw. aktualisiere bestehenden Termin
        /// </summary>
        Task AktualisiereTerminBetreffAsync(DtoAktivitaetProperties aktivitaet, int artId, string betreff);

        /// <summary>
        /// Setze neue Termin-Zeitpunkte bzw. aktualisiere bestehenden Termin
        /// </summary>
        Task AktualisiereTerminZeitpunktAsync(DtoAktivitaetProperties aktivitaet, DateTime? von, DateTime? bis);

        /// <summary>
        /// Setze neue Termin-Eigentümerin bzw. aktualisiere bestehenden Termin
        /// </summary>
        Task AktualisiereTerminEigentuemerAsync(DtoAktivitaetProperties aktivitaet, string neuerEigentuemer);

        /// <summary>
        /// Setze neue Termin-Teilenhmer bzw. aktualisiere bestehenden Termin
        /// </summary>
        Task AktualisiereTerminTeilnehmerAsync(int? terminId,
                                               ArtTerminAktivitaet? artTerminAktivitaet,
                                               bool terminAnlegen,
                                               IEnumerable<WflowUsers> teilnehmer);

        /// <summary>
        /// Setze neuen Termin-Betreff bzw. aktualisiere bestehenden Termin
        /// </summary>
        Task AktualisiereTerminArtAsync(DtoAktivitaetProperties aktivitaet, int artId, bool terminErhalten);

        /// <summary>
        /// Erstelle einen neuen Termin für die Aktivität mit der Id <paramref name="aktivitaetId"/>
        /// und gibt die Aktivität deren Verknüpfung zum Termin zurück.
        /// </summary>
        /// <param name="von">Falls Einladung zu allen, das heutige Datum (ohne Zeit)</param>
        /// <param name="bis">Falls Einladung zu allen, das zukünftige Datum (ohne Zeit)</param>
        Task CreateNeuenTerminAsync(int aktivitaetId, ArtTerminAktivitaet terminArt, DateTime? von = null, DateTime? bis = null);

        /// <summary>
        /// Speichert Termin. Wenn der Termin Veranstaltung der Aktivität ist, schreibe Teilnehmer nicht.
        /// </summary>
        /// <returns>Id des gespeicherten Termins</returns>
        Task<int> SaveTerminAsync(DtoTermin termin, bool createInternalTransaction, bool ignoreCreateUserCheck = false);
    }
}
