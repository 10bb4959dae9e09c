/*
 * Declares the public contract for positions of a Montageauftrag, addressed by its number for
 * saving and loading, or by an int MontJourn id for deletion.
 */
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Dto.Result;

namespace Alvedor.Api.Service.Services.Montageauftrag.Contracts;

public interface IMontageauftragPositionService
{
    /// <summary>
    /// T, constrained to DtoMobilerMonteurPositionBase, appears in no parameter, so the compiler
    /// cannot infer it and callers must name it explicitly.
    /// </summary>
    Task<List<DtoDataSavedResult<int, string>>> SavePositionenAsync<T>(string montageauftragsnummer, IList<DtoSaveDataInfoPosition<int>> positionen) where T : DtoMobilerMonteurPositionBase;

    Task<IEnumerable<DtoMobilerMonteurPositionBase>> LoadPositionenAsync(string montageauftragsnummer, bool mobMonteur);

    Task<string> LoadLastTitelForMontageauftragAsync(string montageauftragsNummer);

    Task DeleteVomMobilenMonteurHinzugefuegtePositionenAsync(int montJournId);
}
