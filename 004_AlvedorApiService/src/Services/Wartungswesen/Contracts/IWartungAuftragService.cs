/*
 * Public contract for Wartung Auftraege. It loads them by Anlage, Anlage list, status or number
 * list, saves and deletes them, creates Sammelauftraege, and answers aggregate queries over open
 * Auftraege.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts;

public interface IWartungAuftragService
{
    Task<IEnumerable<DtoAuftrag>> LoadAuftraegeAsync(string anlagenNr);

    Task<IEnumerable<DtoAuftrag>> LoadAnlagenAuftraegeAsync(IList<DtoAnlageInfo> anlagen);

    Task<IEnumerable<DtoAuftrag>> LoadAuftraegeByStatusAsync(
        Model.Values.RegieHauptStatus status,
        string selekt,
        string projAdr
    );

    /// <summary>
    /// useTransaction defaults to true and the three optional strings default to null, so a plain
    /// SaveAuftragAsync(auftrag) call uses all of these defaults; the result is a string.
    /// </summary>
    Task<string> SaveAuftragAsync(
        DtoAuftrag auftrag,
        bool useTransaction = true,
        string? koArt = null,
        string? rohstPr = null,
        string? verarbVoreinst = null
    );

    Task DeleteAuftragAsync(string auftragNr);

    Task DeleteAuftragVertragAsync(int vertragId);

    Task<string?> LoadAuftragNrByVertragIdAsync(int vertragId);

    Task<string?> LoadVertragNrByVertragIdAsync(int vertragId);

    Task<IEnumerable<DtoAuftrag>> LoadAuftraegeByAuftragsnummernAsync(IEnumerable<string> auftragsnummern);

    /// <summary>
    /// The open Auftrag queries share the terminiert and nurManuelle flags, and only this variant
    /// also takes an Anlagenart. LoadOffeneManuelleAuftraegeAnlagenAnzahlAsync takes no arguments
    /// at all.
    /// </summary>
    Task<IEnumerable<string>> LoadOffeneAuftraegeAnlagennummerAsync(
        Anlagenart anlagenart,
        bool terminiert,
        bool nurManuelle
    );

    Task<int> LoadOffeneAuftraegeAnzahlAsync(bool terminiert, bool nurManuelle);

    Task<int> LoadOffeneManuelleAuftraegeAnlagenAnzahlAsync();

    Task<DateTime?> LoadDatumAeltesterAuftragAsync(bool terminiert, bool nurManuelle);

    Task<decimal> LoadOffeneAuftraegePlanstundenAsync(bool terminiert, bool nurManuelle);

    Task<string?> CreateSammelauftragAsync(DtoAuftrag auftrag);
}
