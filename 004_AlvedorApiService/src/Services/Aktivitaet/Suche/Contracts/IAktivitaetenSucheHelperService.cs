/*
 * Contract for activity search helpers. Each takes a DtoAktivitaetenverwaltungSuche and a
 * dictionary of named filter expressions, and every expression maps a WflowAktivitaeten and a
 * string to a bool.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Service.Dto.Aktivitaetenverwaltung;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Services.Aktivitaet.Suche.Contracts
{
    public interface IAktivitaetenSucheHelperService
    {
        /// <summary>
        /// Returns both counts at once as a named tuple of offen and erledigt.
        /// </summary>
        Task<(int offen, int erledigt)> CountAktivitaetenAsync(
                Dictionary<string, Expression<Func<WflowAktivitaeten, string, bool>>> filterTypes,
                DtoAktivitaetenverwaltungSuche suche);

        /// <summary>
        /// Returns the matching ids together with a dictionary mapping ids to double sort values.
        /// </summary>
        Task<(IEnumerable<int> aktivitaetenIds, Dictionary<int, double> sortingDictionary)> GetAktivitaetenIdsForSearchAsync(
                Dictionary<string, Expression<Func<WflowAktivitaeten, string, bool>>> filterTypes,
                DtoAktivitaetenverwaltungSuche suche);
    }
}
