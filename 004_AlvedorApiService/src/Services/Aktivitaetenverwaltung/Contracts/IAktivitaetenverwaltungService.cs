/*
 * Contract for reading activities in activity management. It covers setup data, filtered lists,
 * single activities with their additional addresses and links, the current count, dashboard tiles,
 * a Vorgangsart lookup, and paged lists by address or Vorgang.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Dto.Aktivitaetenverwaltung;
using Alvedor.Api.Service.Dto.Dashboard;
using Alvedor.Api.Service.Enums.Aktivitaeten;

namespace Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts
{
    public interface IAktivitaetenverwaltungService
    {
        Task<DtoAktivitaetenverwaltungSetup> GetSetupAsync();

        /// <summary>
        /// Every filter is optional: called with no arguments, benutzerkuerzel, datumWiedervorlage
        /// and prioritaet are null and zustaendigkeit is ZurInfoUndZustaendig.
        /// </summary>
        Task<IEnumerable<DtoAktivitaet>> LoadAktivitaetenAsync(
                string benutzerkuerzel = null,
                DateTime? datumWiedervorlage = null,
                int? prioritaet = null,
                ZustaendigkeitAktivitaetenVerwaltung zustaendigkeit = ZustaendigkeitAktivitaetenVerwaltung.ZurInfoUndZustaendig);

        Task<DtoAktivitaet> LoadAktivitaetAsync(int aktivitaetenId);

        Task<IEnumerable<DtoZusatzAdresse>> LoadAdressenAsync(int aktivitaetenId);

        Task<DtoVerknuepfungAktivitaet> LoadVerknuepfungenAsync(int aktivitaetenId);

        Task<int> LoadAktuelleAnzahlAsync();

        Task<IEnumerable<DtoDashboardKachelAktivitaet>> LoadNeuesteAktivitaetenAsync();

        /// <summary>
        /// This lookup is returned synchronously and maps AktivitaetVorgangsart values to strings.
        /// </summary>
        IDictionary<AktivitaetVorgangsart, string> GetAktivitaetVorgangsartLookup();

        /// <summary>
        /// offset and count page the results, and filterTyp filters them through an
        /// AktivitaetenverwaltungSucheStatusFiltertyp value.
        /// </summary>
        Task<IEnumerable<DtoAktivitaet>> LoadAktivitaetenByAdresskuerzelAsync(string adrNrGes, int offset, int count, AktivitaetenverwaltungSucheStatusFiltertyp filterTyp);

        Task<IEnumerable<DtoAktivitaet>> LoadAktivitaetenByVorgangAsync(
                string vorgangNr,
                AktivitaetVorgangsart vorgangArt,
                int offset,
                int count,
                AktivitaetenverwaltungSucheStatusFiltertyp filterTyp);
    }
}
