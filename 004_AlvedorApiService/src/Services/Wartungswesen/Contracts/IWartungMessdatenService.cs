/*
 * Public contract for Messdaten. It loads by one anlagenNr or a list, and saves either by
 * anlagenNr or with a WartungMessdaten entity; each save yields an int.
 */
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts;

public interface IWartungMessdatenService
{
    Task<IEnumerable<DtoMessdaten>> LoadMessdatenAsync(string anlagenNr);

    Task<IEnumerable<DtoMessdaten>> LoadMessdatenAsync(IList<string> anlagenNr);

    Task<int> SaveMessdatenAsync(string anlagenNr, DtoMessdaten wartungsmessdaten);

    Task<int> SaveMessdatenAsync(DtoMessdaten wartungsmessdaten, Model.Entities.Wartungswesen.WartungMessdaten entity, string anlagenNummer);

    Task DeleteMessdatenAsync(int id);
}
