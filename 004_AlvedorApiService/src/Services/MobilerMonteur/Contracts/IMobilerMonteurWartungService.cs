/*
 * Declares the public contract for one anlagennummer: loading its
 * DtoMobilerMonteurWartungAnlagenInfo for an Anlagenart, saving Messdaten and Geraete lists, and
 * searching Bezeichnung values.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Services.MobilerMonteur.Contracts;

public interface IMobilerMonteurWartungService
{
    Task<DtoMobilerMonteurWartungAnlagenInfo> LoadWartungInfosAsync(string anlagennummer, Anlagenart anlagenart);

    /// <summary>
    /// T must derive from DtoMessdaten; the result is a list of DtoDataSavedResult&lt;int,
    /// string&gt;, keyed by int like the DtoSaveDataInfo&lt;int, T&gt; inputs.
    /// </summary>
    Task<List<DtoDataSavedResult<int, string>>> SaveWartungMessdatenAsync<T>(string anlagennummer, IList<DtoSaveDataInfo<int, T>> wartungsmessdaten) where T : DtoMessdaten;

    Task<List<DtoDataSavedResult<int, string>>> SaveWartungGeraeteAsync<T>(string anlagennummer, IList<DtoSaveDataInfo<int, T>> wartungsgeraete) where T : DtoGeraet;

    /// <summary>
    /// bezeichnungEbene defaults to an empty string when a caller omits it.
    /// </summary>
    Task<IEnumerable<string>> SearchBezeichnungAsync(string anlagenNr, string searchTerms, Model.Values.MobMonGeraetedatenSearchTyp searchTyp, string bezeichnungEbene = "");
}
