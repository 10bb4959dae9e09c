/*
 * Declares the Mobiler Monteur contract. It covers setup, Auftrag infos and sync data, history by
 * Vorgang or Lieferadresse with matching count calls, and the Arbeitsvorrat with its sums. It also
 * covers files, Zeitmeldungen, and lifecycle actions on a Montageauftrag (rueckmelden, reset,
 * delegate, reject, take). The remaining calls handle article catalogues and paging, change
 * tracking, and position stock bookings. Two synchronous Ensure methods check an already loaded
 * MontJourn entity against a montageauftragId.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Enums.MobilerMonteur;

namespace Alvedor.Api.Service.Services.MobilerMonteur.Contracts
{
    public interface IMobilerMonteurService
    {
        Task<DtoMobilerMonteurSetup> GetSetupAsync();
        Task<IEnumerable<DtoMobilerMonteurAuftragInfo>> LoadAuftragInfosAsync(int? montJournId = null);
        Task<IEnumerable<DtoMobilerMonteurAuftragSyncInfo>> LoadAuftragInfoForSyncAsync();
        Task<DtoMobilerMonteurAuftragInfoKomplett> LoadMontageauftragForSyncAsync(int montageauftragId);
        Task<IEnumerable<DtoMobilerMonteurAuftragHistorieInfo>> LoadAuftragHistorieVorgangAsync(string vorgangsnummer, VorgangsArt vorgangsart);
        Task<IEnumerable<DtoMobilerMonteurAuftragHistorieInfo>> LoadAuftragHistorieAdresseAsync(string lieferadresse);
        /// <summary>
        /// These are count counterparts of the two history loaders above; they take the same
        /// arguments and return a DtoMobilerMonteurAuftragHistorieInfoAnzahl.
        /// </summary>
        Task<DtoMobilerMonteurAuftragHistorieInfoAnzahl> LoadAuftragHistorieVorgangAnzahlAsync(string vorgangsnummer, VorgangsArt vorgangsart);
        Task<DtoMobilerMonteurAuftragHistorieInfoAnzahl> LoadAuftragHistorieAdresseAnzahlAsync(string lieferadresse);

        Task<IEnumerable<DtoMobilerMonteurAuftragInfo>> LoadArbeitsvorratAsync(DtoMobilerMonteurArbeitsvorratFilter filter);
        Task<DtoAuftragvorratSummen> LoadSummenArbeitsvorratAsync();

        Task<DtoImage> LoadDateiAsync(int anhangId);
        Task<DtoZeiterfassungResults> AddZeitmeldungenAsync(int montageauftragId, IList<DtoZeitmeldung> zeitmeldungen);
        
        Task<DtoResultBase> SetMontageauftragRueckgemeldetAsync(int montageauftragId);
        Task ResetMontageauftragAsync(int montageauftragId);
        Task DeleteAnhaengeAsync(int montageauftragId, AnhangArt[] anhangArten);
        Task<DateTime> SaveMontageauftragAbschlussinfosAsync(int montageauftragId, DtoMobilerMonteurAuftragAbschluss abschlussInfos);
        /// <summary>
        /// Takes both the from and the to personalNr, plus a DtoTermin for the delegated order.
        /// </summary>
        Task DelegateMontageauftragAsync(int montageauftragId, int vonPersonalNr, int aufPersonalNr, DtoTermin termin);
        Task RejectMontageauftragAsync(int montageauftragId);
        Task TakeMontageauftragAusArbeitsvorratAsync(int montageauftragId);



        /// <summary>
        /// Stellt sicher, dass der Montageauftrag dem Benutzer zugeordnet ist und in seinem Arbeitsvorrat steht
        /// </summary>
        void EnsureMontageauftragBeimMobMonteur(int montageauftragId, MontJourn entity);
        /// <summary>
        /// Synchronous like the method above and takes an already loaded MontJourn entity, so the
        /// caller must fetch the entity before calling.
        /// </summary>
        void EnsureMontageauftragVorhanden(int montageauftragId, MontJourn entity);
        Task<int> AddMontageauftragAsync(DtoMobilerMonteurAuftragImport montageauftrag);
        Task<IEnumerable<DtoKatalog>> LoadArtikelKatalogeAsync();
        /// <summary>
        /// Takes lists of montjourn and termin ids plus a checkDate, and returns change entries.
        /// </summary>
        Task<IEnumerable<DtoMobilerMonteurAuftragAenderung>> GetAuftragAenderungenAsync(IList<int> montjournIds, IList<int> terminIds, DateTime checkDate);
        /// <summary>
        /// Accepts or rejects one change by id, with a Bemerkung and a Bearbeitungsstatus.
        /// </summary>
        Task SetAuftragAenderungAsync(int id, bool akzeptiert, string bemerkung, Bearbeitungsstatus auftragsstatus);
        /// <summary>
        /// Pages the articles of one Katalog by offset and count.
        /// </summary>
        Task<IEnumerable<DtoArtikel>> LoadArtikelAsync(string katalog, int offset, int count);

        Task<IEnumerable<DtoMontageauftragPositionLager>> LoadPositionLagerbuchungenAsync(string montageauftragnummer);
        /// <summary>
        /// T appears in no parameter, only in the constraint to DtoMontageauftragPositionLager, so
        /// the compiler cannot infer it and callers must name it explicitly.
        /// </summary>
        Task<List<DtoDataSavedResult<int, string>>> SavePositionLagerbuchungenAsync<T>(string montageauftragsnummer, IList<DtoSaveDataInfoPositionLagerbuchung<int>> lagerBuchungPositionLager) where T : DtoMontageauftragPositionLager;
    }
}
