using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto.Personal;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IPersonalService
    {
        Task<IEnumerable<IOptionItem<int>>> LoadAktivesPersonalAsync();
        Task<IEnumerable<DtoMonteurgruppe>> LoadMonteurgruppenAsync();
        /// <summary>
        /// Int-keyed groups. IBenutzerService.LoadBenutzergruppenMitKuerzelAsync returns the
        /// string-keyed counterpart.
        /// </summary>
        Task<IEnumerable<DtoMitarbeiterGruppe<int>>> LoadMonteurgruppenMitPersonalNrAsync();
        Task<IEnumerable<DtoTerminKorrespondierenderTeilnehmer>> LoadKorrespondierendeTeilnehmerAsync();

        /// <summary>
        /// Lädt Lagnummer pro Benutzer, wenn Benutzerlager genutzt wird
        /// 
        /// Integration vor der Nachnnutzung prüfen!
        /// 
        /// Wenn möglich Stattdessen Benutzerlager über Artikelwesen exponieren
        /// </summary>
        Task<IDictionary<int, string>> LoadZugewieseneArtikelNummernAsync();
    }
}
