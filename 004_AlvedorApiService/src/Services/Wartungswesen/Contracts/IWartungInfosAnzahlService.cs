/*
 * Public contract for Anlagen info counts per Anlagenart, a lookup from Faelligkeit to string, the
 * list of Wartungs infos, and an Anlagen search by WartungsInfoArt.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Enums.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts;

public interface IWartungInfosAnzahlService
{
    Task<IEnumerable<DtoAnlagenZusatzInfosAnzahl>> LoadAnlagenInfosAnzahlAsync(string anlagenNr, Anlagenart art);

    IDictionary<Faelligkeit, string> GetFaelligkeitenLookup();

    Task<IEnumerable<DtoWartungsInfo>> LoadWartungsInfosAsync();

    Task<IEnumerable<DtoSearchResultWartung>> LoadAnlagenByWartungsInfoFilterAsync(WartungsInfoArt art);
}
