/*
 * Declares the contract for writing an ArtikelToSyncIndexState with an optional elapsed time, plus
 * a separate loading-state write; one overload takes an explicit IAlvedorContext.
 */
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Services.Mobilermonteur.Contracts;

internal interface IArtikelToSyncMobilerMonteurStateService
{
    Task WriteLoadingStateAsync();

    Task WriteStateAsync(ArtikelToSyncIndexState state, long? elapsedTime);

    Task WriteStateAsync(ArtikelToSyncIndexState state, long? elapsedTime, Model.IAlvedorContext ctx);
}
