/*
 * Declares the public contract that loads DtoTextbausteinVerzeichnis entries and the
 * DtoTextbaustein entries of given Verzeichnis ids, with an optional change date.
 */
using Alvedor.Api.Service.Dto.Textbaustein;

namespace Alvedor.Api.Service.Services.Textbausteinverwaltung.Contracts;

public interface ITextbausteinService
{
    Task<IEnumerable<DtoTextbausteinVerzeichnis>> LoadVerzeichnisAsync();

    Task<IEnumerable<DtoTextbaustein>> LoadTextbausteineInVerzeichnisAsync(int[] verzeichnisIds, DateTime? datumAenderungenAb);
}
