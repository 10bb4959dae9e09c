/*
 * Entity Framework Core context for the article database, built per catalog by the context factory
 * with its own options, logger and connection interceptor. Its model comes from the configuration
 * classes in this assembly plus one registered convention.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.EntityFramework;
using Alvedor.Api.Models.Artikel.Configuration;
using Alvedor.Api.Models.Artikel.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Models.Artikel;

/// <summary>
///     Datenbankkontext für die Schnittstelle zur Artikeldatenbank
/// </summary>
public class ArtikelDbContext(
    DbContextOptions<ArtikelDbContext> options,
    ILogger<ArtikelDbContext>? logger = null,
    IAlvedorConnectionInterceptor? connectionInterceptor = null)
    : DbContext(options), IArtikelDbContext
{
    /// <inheritdoc />
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Applying a configuration class also adds its entity to the model, so Langtext is mapped
        // even without a DbSet here.
        modelBuilder.ApplyConfigurationsFromAssembly(typeof(ArtikelDbContext).Assembly);
    }

    /// <inheritdoc />
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        logger?.LogTrace("{Method} ({optionsBuilder})", nameof(OnConfiguring), optionsBuilder);

        // The interceptor is optional here; the factory always supplies one resolved from its
        // scope.
        if (connectionInterceptor != null)
        {
            optionsBuilder.AddInterceptors(connectionInterceptor);
        }

        base.OnConfiguring(optionsBuilder);
    }

    /// <inheritdoc />
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
    }

    public DbSet<ArtSatzA> ArtSatzA { get; set; } = null!;

    public DbSet<ArtSatzB> ArtSatzB { get; set; } = null!;

    public DbSet<ArtikelToSyncMobilerMonteur> ArtikelToSyncMobilerMonteur { get; set; } = null!;
}
