using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.ArtikelSyncMobMontV2;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Services.Mobilermonteur.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MobilerMonteur;

/// <summary>
///     Writes the state of the sync catalog
/// </summary>
internal class ArtikelToSyncMobilerMonteurStateService : IArtikelToSyncMobilerMonteurStateService
{
    private readonly IAlvedorContext _ctx;
    private readonly ILogger<ArtikelToSyncMobilerMonteurStateService> _logger;

    /// <summary>
    ///     Initializes a new instance of the <see cref="ArtikelToSyncMobilerMonteurStateService" /> class.
    /// </summary>
    /// <param name="ctx">The context.</param>
    /// <param name="logger">The logger.</param>
    public ArtikelToSyncMobilerMonteurStateService(IAlvedorContext ctx,
        ILogger<ArtikelToSyncMobilerMonteurStateService> logger)
    {
        _ctx = ctx;
        _logger = logger;
    }

    /// <summary>
    ///     Sets state to loading. Live database connection is used.
    /// </summary>
    /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
    public Task WriteLoadingStateAsync() => WriteLoadingStateAsync(_ctx);

    /// <summary>
    ///     Writes the state to the database. Live database connection is used.
    /// </summary>
    /// <param name="state">The state.</param>
    /// <param name="elapsedTime">The elapsed time.</param>
    /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
    public Task WriteStateAsync(ArtikelToSyncIndexState state, long? elapsedTime) => WriteStateAsync(_ctx, state, elapsedTime);

    /// <summary>
    ///    Writes the state to the database. Given database connection is used.
    /// </summary>
    /// <param name="state">The state.</param>
    /// <param name="elapsedTime">The elapsed time.</param>
    /// <param name="ctx">The context.</param>
    /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
    public Task WriteStateAsync(ArtikelToSyncIndexState state, long? elapsedTime, IAlvedorContext ctx) => WriteStateAsync(ctx, state, elapsedTime);

    private async Task WriteLoadingStateAsync(IAlvedorContext ctx)
    {
        _logger.LogTrace("{Method}({ctx})", nameof(WriteLoadingStateAsync), ctx);

        // Carries the previous build time over into the loading row. After each write's cleanup
        // the table holds one row, so the first row is the latest state.
        var lastIndexBuildTime = (await ctx.ArtikelToSyncMobilerMonteurState.FirstOrDefaultAsync())?.LastIndexBuildTime;

        await WriteStateAsync(ctx, ArtikelToSyncIndexState.Loading, lastIndexBuildTime);
    }

    private async Task WriteStateAsync(IAlvedorContext ctx, ArtikelToSyncIndexState state, long? elapsedSeconds)
    {
        _logger.LogTrace("{Method}({ctx}, {state}, {elapsedSeconds})", nameof(WriteStateAsync), ctx, state, elapsedSeconds);

        var entityCanBeUpdated = true;
        // Reuses the row that already has this state. Otherwise a new row is created and only
        // added to the context once its values are set.
        ArtikelToSyncMobilerMonteurState? entity = await ctx.ArtikelToSyncMobilerMonteurState.FirstOrDefaultAsync(a => a.IndexState == state);
        if (entity == null)
        {
            entity = new ArtikelToSyncMobilerMonteurState { IndexState = state };
            entityCanBeUpdated = false;
        }

        // Local server time, not UTC.
        entity.Since = DateTime.Now;
        entity.LastIndexBuildTime = elapsedSeconds;

        if (!entityCanBeUpdated)
        {
            ctx.ArtikelToSyncMobilerMonteurState.Add(entity);
        }

        await ctx.SaveChangesAsync();

        // Runs after the save so the row just written is stored and can be told apart from the
        // others by key.
        await CleanupTableAsync(entity, ctx);
    }

    private async Task CleanupTableAsync(ArtikelToSyncMobilerMonteurState entity, IAlvedorContext ctx)
    {
        _logger.LogTrace("{Method}({entity}, {ctx})", nameof(CleanupTableAsync), entity, ctx);

        // Every row except the one just written is deleted, so a single state row remains.
        // WriteLoadingStateAsync relies on this when it reads the first row.
        var oldEntities = await ctx.ArtikelToSyncMobilerMonteurState.Where(a => a != entity).ToListAsync();
        if (oldEntities.Any())
        {
            _logger.LogDebug($"Removing {oldEntities.Count} old ArtikelToSyncMobilerMonteurState entries.");

            foreach (var oldEntity in oldEntities)
            {
                ctx.ArtikelToSyncMobilerMonteurState.Remove(oldEntity);
                ctx.Entry(entity).State = EntityState.Detached;
            }

            await ctx.SaveChangesAsync();
        }
    }
}
