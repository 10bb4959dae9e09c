/*
 * Public contract for the Geraete of an Anlage and their Ebenen, Gruppen and Artikel. Ebenen and
 * Geraete can each be loaded by one anlagenNr or by a DtoAnlageInfo list. Saves yield an int, and
 * deletes take an int id.
 */
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts;

public interface IWartungGeraeteService
{
    Task<IEnumerable<DtoGeraetEbene>> LoadGeraeteEbenenAsync(string anlagenNr);

    Task<IEnumerable<DtoGeraetEbene>> LoadGeraeteEbenenAsync(IList<DtoAnlageInfo> anlagen);

    Task<IEnumerable<DtoGeraetGruppe>> LoadGeraeteGruppenAsync(string anlagenNr, int ebeneId);

    /// <summary>
    /// When omitted, ebeneId and gruppeId default to -1.
    /// </summary>
    Task<IEnumerable<DtoGeraet>> LoadGeraeteAsync(string anlagenNr, int ebeneId=-1, int gruppeId=-1);

    /// <summary>
    /// Here ebeneId is nullable, so callers may pass null as well as the -1 default; druckMerker
    /// defaults to false.
    /// </summary>
    Task<IEnumerable<DtoGeraet>> LoadGeraeteAsync(IList<DtoAnlageInfo> anlagen, int? ebeneId=-1, int gruppeId=-1, bool druckMerker=false);

    Task<int> SaveGeraetAsync(string anlagenNr, DtoGeraet wartungsgeraet);

    /// <summary>
    /// This overload also takes a WartungGeraete entity alongside the DTO and anlagenNr.
    /// </summary>
    Task<int> SaveGeraetAsync(DtoGeraet wartungsgeraet, Model.Entities.Wartungswesen.WartungGeraete entity, string anlagenNr);

    /// <summary>
    /// Nur INTERN (Sonderfall fuer Wartungswesen)!
    /// </summary>
    [Obsolete("Nur INTERN (Sonderfall fuer Wartungswesen)!")]
    Task<List<DtoDataSavedResult<int, string>>> SaveGeraeteAsync(string anlagenNr, IList<DtoGeraet> wartungGeraete);

    Task DeleteGeraetAsync(int id);

    Task<int> SaveGeraetArtikelAsync(string anlagenNr, DtoGeraetArtikel wartungsgeraetartikel);

    Task DeleteGeraetArtikelAsync(int id);
}
