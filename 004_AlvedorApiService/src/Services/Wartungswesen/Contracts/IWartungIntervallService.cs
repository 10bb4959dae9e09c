/*
 * Public contract for Wartung Intervalle. It loads them per Anlage or Anlage list, answers
 * aggregate queries over due Intervalle, and loads print DTOs by date range or id list. It also
 * edits Intervalle together with their Blockartikel, Geraete links, Termin links and Infotexte.
 */
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts;

public interface IWartungIntervallService
{
    Task<IEnumerable<DtoIntervall>> LoadIntervalleAsync(string anlagenNr);

    Task<IEnumerable<DtoIntervall>> LoadAnlagenIntervalleAsync(IList<string> anlagenNr);


    /// <summary>
    /// The five due-Intervall queries all take a terminiert flag and a faelligkeit DateTime. They
    /// differ only in what they return: a count, an Anlagen count, a nullable oldest date, decimal
    /// Planstunden or Anlagennummern.
    /// </summary>
    Task<int> LoadFaelligeIntervalleAnzahlAsync(bool terminiert, DateTime faelligkeit);

    Task<int> LoadFaelligeIntervalleAnlagenAnzahlAsync(bool terminiert, DateTime faelligkeit);

    Task<DateTime?> LoadDatumAeltestesFaelligesIntervallAsync(bool terminiert, DateTime faelligkeit);

    Task<decimal> LoadFaelligeIntervallePlanstundenAsync(bool terminiert, DateTime faelligkeit);

    Task<IEnumerable<string>> LoadFaelligeIntervalleAnlagennummerAsync(bool terminiert, DateTime faelligkeit);

    Task<IEnumerable<DtoIntervallDruck>> LoadFaelligeIntervalleZeitraumAsync(DateTime startdatum, DateTime enddatum);

    Task<IEnumerable<DtoIntervallDruck>> LoadFaelligeIntervalleIdsAsync(IList<int> intervallId);


    Task<IEnumerable<DtoBlockartikel>> LoadIntervallBlockartikelAsync(int intervallId);

    Task<int> SaveIntervallAsync(DtoIntervall wartungsintervall);

    Task SaveTerminIdForIntervallIdAsync(int intervallId, int terminId);

    Task DeleteTerminverknuepfungForIntervallAsync(int intervallId);

    Task DeleteIntervallAsync(int id);

    Task<int> SaveBlockartikelAsync(DtoBlockartikel blockartikel);

    Task DeleteBlockartikelAsync(int id);

    Task<int> SaveIntervallGeraetAsync(int intervallId, int geraeteId);

    /// <summary>
    /// Two overloads: this one takes only the intervallId, and the next one also takes a geraeteId.
    /// </summary>
    Task DeleteIntervallGeraetAsync(int intervallId);

    Task DeleteIntervallGeraetAsync(int intervallId, int geraeteId);

    /// <summary>
    /// Returns int?, so a merge call can yield no id.
    /// </summary>
    Task<int?> MergeIntervalleAsync(int primaryIntervallId, int secondaryIntervallId);

    Task SeparateIntervalleAsync(int intervallId);

    Task SeparateIntervallVertragAsync(int intervallId, int vertragId);

    Task<int> SaveInfotextAsync(DtoIntervallInfotext infotext);

    Task DeleteInfotextAsync(int id);

    Task<IEnumerable<string>> LoadIntervallSelektsAsync();

    Task SaveIntervallErhoehungAsync(DtoIntervallDruck intervallDruck);

    Task<IEnumerable<DtoGeraet>> LoadIntervalleGeraeteAsync(IList<int> intervallId);

    Task<DtoIntervallDruck> LoadIntervallAsync(int intervallId);
}
