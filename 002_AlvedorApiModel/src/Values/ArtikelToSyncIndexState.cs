/*
 * Byte-backed and starting at 1, so a default value of 0 is not a defined state.
 */
namespace Alvedor.Api.Model.Values;

public enum ArtikelToSyncIndexState : byte
{
    Loading = 1,
    Stable = 2,
    Failed  = 3,
    // Namen der Aufrufer (004)
    INDEXING = Loading,
    LOADED = Stable,
    ERROR = Failed,
}
