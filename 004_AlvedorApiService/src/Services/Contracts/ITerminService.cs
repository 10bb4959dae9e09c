/*
 * Saves owner changes and the status of appointments, loads appointments within a time range, and
 * adds appointments and their participants.
 */
using Alvedor.Api.Service.Dto.Termin;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface ITerminService
    {
        Task<DtoMontStrgTermin> SaveNeuerEigentuemerAsync(int terminid, string alterEigentuemer, string neuerEigentuemer);

        /// <summary>
        /// terminId is nullable, so a call may pass no appointment id.
        /// </summary>
        Task SaveStatusAsync(int? terminId, TerminStatus terminStatus);

        Task<IEnumerable<DtoMontStrgTermin>> LoadTermine(DateTime von, DateTime bis);

        Task<IEnumerable<DtoMontStrgTermin>> LoadTermineVorgaenge(DateTime von, DateTime bis);

        Task<int> AddTermin(DtoMontStrgTermin termin);

        Task AddTerminTeilnehmer(DtoMontStrgPers personal);
    }

    /// <summary>
    /// Offen is 0 and Erledigt is 1.
    /// </summary>
    public enum TerminStatus
    {
        Offen = 0,

        Erledigt = 1,
    }
}
