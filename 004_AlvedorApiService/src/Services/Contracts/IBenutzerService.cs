using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Benutzer;

namespace Alvedor.Api.Service.Services.Contracts
{
    /// <summary>
    /// User loaders return IOptionItem&lt;string&gt; while group loaders return
    /// IOptionItem&lt;int&gt;. Keep that split when adding methods.
    /// </summary>
    public interface IBenutzerService
    {
        Task<IEnumerable<IOptionItem<int>>> LoadBenutzergruppenAsync();
        /// <summary>
        /// The int id matches the option item type of LoadBenutzergruppenAsync.
        /// </summary>
        Task<DtoBenutzergruppe> LoadBenutzergruppeAsync(int id);
        ///<summary>
        /// Aktive Benutzer mit Zugang zum lC#light Modul 'Benutzer'
        ///</summary>
        ///<remarks>
        /// 'Zugang' bedingt irgend einen Benutzergruppen_Detail-Eintrag
        /// PersonalNr=null, LohnIstgruppe=null und LohnIstGruppeAuto auf false sollen hierfür ausgenommen werden,
        /// da die mit ihnen verknüpften Datensätze automatisch erstellt bzw unverändert von lC#light übernommen werden, 
        /// und somit den Aufwand für das Abfangen eher nicht rechtfertigen.
        ///</remarks>
        Task<IEnumerable<IOptionItem<string>>> LoadAktiveBenutzerAsync();
        /// <summary>
        /// Loads plain DtoBenutzer. LoadAllAktiveBenutzerAsync returns
        /// DtoBenutzerMitGruppenZugaenge instead.
        /// </summary>
        Task<IEnumerable<DtoBenutzer>> LoadBenutzerAsync();
        /// <summary>
        /// Lädt alle aktiven Benutzer
        /// </summary>
        /// <returns>Aktive Benutzer</returns>
        Task<IEnumerable<DtoBenutzerMitGruppenZugaenge>> LoadAllAktiveBenutzerAsync();
        /// <summary>
        /// Lädt Avatar zu kürzel
        /// </summary>
        /// <param name="kuerzel">Benutzerkürzel</param>
        /// <returns>Avatar zu Benutzer oder null falls Benutzer keinen Avatar hat</returns>
        Task<DtoImage> LoadAvatarAsync(string kuerzel);
        /// <summary>
        /// Batch form of LoadAvatarAsync for several kuerzel at once. The result is a
        /// string-to-string dictionary.
        /// </summary>
        Task<IDictionary<string, string>> LoadAvatareAsync(string[] kuerzels);

        /// <summary>
        /// Lädt alle Benutzergruppen und gibt die Personalnummern (für die Benutzer, wenn sie auch Personalstammdaten haben) der jeweiligen Gruppen zurück
        /// Nutzung z.B.: zentrale Sperrung mehrerer Benutzer, die zur gleichen Mitarbeitergruppe gehören
        /// </summary>
        /// <returns>Liste aller KinoBenutzergruppen (gruppeId), deren Personalnummer und die dazugehörigen Personalstammdaten gefiltert nach Personalnummer > 1</returns>
        Task<IEnumerable<DtoMitarbeiterGruppe<string>>> LoadBenutzergruppenMitKuerzelAsync();
    }
}
