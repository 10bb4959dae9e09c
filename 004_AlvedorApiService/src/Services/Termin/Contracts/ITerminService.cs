/*
 * Declares the public contract for Termin data: loading by own user, participant, date range, ids
 * or Wartung auftrag; saving, status and deletion; overlap checks, Feiertage, publishing with iCal
 * output, and Teilnehmer management.
 */
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Services.Termin.Contracts;

public interface ITerminService
{
    /// <summary>
    /// terminId is nullable here, unlike every other terminId parameter in this contract.
    /// </summary>
    Task SaveStatusAsync(int? terminId, TerminStatus terminStatus);

    Task<IEnumerable<DtoTermin>> LoadEigeneTermineAsync(DateTime von, DateTime bis, bool mitHauptkontakten);

    /// <summary>
    /// A participant is selected by the teilnehmer string together with its Persart; the same pair
    /// is taken by GetTeilnehmerKorrespondierendAsync.
    /// </summary>
    Task<IEnumerable<DtoTermin>> LoadTermineAsync(string teilnehmer, Persart persart, DateTime von, DateTime bis, bool mitHauptkontakten);

    Task<IEnumerable<DtoTermin>> LoadTermineWartungAuftragAsync(string auftragNr);

    Task<DtoTermin> LoadTerminByIdAsync(int terminId);

    Task<IEnumerable<DtoTermin>> LoadTermineByIdsAsync(IEnumerable<int> terminIds);

    /// <summary>
    /// Both flags are passed through to the implementation; ignoreCreateUserCheck defaults to false
    /// when omitted.
    /// </summary>
    Task<int> SaveTerminAsync(DtoTermin termin, bool createInternalTransaction, bool ignoreCreateUserCheck = false);

    /// <summary>
    /// This overload takes an existing id with new von and bis values instead of a full DtoTermin
    /// and returns no id.
    /// </summary>
    Task SaveTerminAsync(int terminId, DateTime von, DateTime bis);

    Task SaveTerminBetreffAsync(int terminId, string betreff);

    Task DeleteTerminAsync(int terminId);

    Task DeleteTermineWartungAuftragAsync(string auftragNr);

    /// <summary>
    /// Overload of DeleteTerminAsync for several ids in one call.
    /// </summary>
    Task DeleteTerminAsync(IEnumerable<int> terminIds);

    Task<int> AddTerminMfrConnectAsync(DtoTermin termin);

    Task<IEnumerable<DtoTermin>> GetTerminUeberschneidungenAsync(DtoTermin termin);

    Task<DtoTerminSetup> GetSetupAsync();

    Task<IEnumerable<DtoTerminTyp>> LoadTerminTypAsync();

    Task<DtoTermin> LoadLastWartungAuftragTerminIntervallAsync(string anlagenNr);

    Task<IEnumerable<DtoTermin>> LoadFeiertageAsync(DateTime von, DateTime bis);

    /// <summary>
    /// PublishTerminAsync yields a Guid, the same type LoadICalAsync takes to return its string.
    /// </summary>
    Task<Guid> PublishTerminAsync(DtoValue<int> terminId);

    Task<string> LoadICalAsync(Guid guid);

    Task AddTeilnehmerAsync(DtoTerminTeilnehmer terminTeilnehmer);

    Task RemoveTeilnehmerAsync(DtoTerminTeilnehmer terminTeilnehmer);

    Task<bool> TerminContainsTeilnehmerAsync(DtoTerminTeilnehmer benutzer);

    Task<DtoTerminTeilnehmer> GetTeilnehmerKorrespondierendAsync(string teilnehmer, Persart persart);
}
