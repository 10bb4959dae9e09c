/*
 * Declares rebuilding, clearing, building and firing a rebuild of index tables. Clear and fire
 * take optional Kataloge that default to null.
 */
namespace Alvedor.Api.Service.Services.MobilerMonteur.Contracts
{
    public interface IMobilerMonteurArtikelsyncIndexService
    {
        Task RebuildIndexTablesAsync();
        Task ClearIndexTablesAsync(IList<string> kataloge = null);
        Task BuildIndexTablesAsync();
        Task FireRebuildOfIndexTablesAsync(IList<string> kataloge = null);
    }
}
