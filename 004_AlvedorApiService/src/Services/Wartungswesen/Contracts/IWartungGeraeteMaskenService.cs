/*
 * Public contract for DtoGeraetMaske entries and their DtoGeraetMaskenArtikel. Saves yield an int,
 * and deletes take an int id.
 */
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts;

public interface IWartungGeraeteMaskenService
{
    Task<IEnumerable<DtoGeraetMaske>> LoadGeraeteMaskenAsync();

    Task<int> SaveGeraeteMaskeAsync(DtoGeraetMaske geraetemaske);

    Task DeleteGeraeteMaskeAsync(int id);

    Task<int> SaveGeraeteMaskenArtikelAsync(DtoGeraetMaskenArtikel geraetmaskenartikel);

    Task DeleteGeraeteMaskenArtikelAsync(int id);
}
