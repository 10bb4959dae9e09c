using System;
using System.Linq;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Model.Tests;

/// <summary>
/// Tauscht in einem Container, den die Registrierungen des Programms gebaut haben, nur die DbContextOptions eines Kontexts
/// gegen SQLite in-memory (eine offene Verbindung für die ganze Lebensdauer; EnsureCreated legt das Schema an).
/// </summary>
public sealed class SqliteTestHelper : IDisposable
{
    /// <summary>
    /// An in-memory SQLite database exists only while a connection to it is open. Every context
    /// gets this one connection, so all of them share the same schema and data.
    /// </summary>
    public SqliteConnection Connection { get; } = new("DataSource=:memory:");

    /// <summary>
    /// The connection stays open until Dispose. Closing it earlier would drop the database.
    /// </summary>
    public SqliteTestHelper() => Connection.Open();

    /// <summary>Ersetzt DbContextOptions&lt;TContext&gt; des Kontexts, der <typeparamref name="TContextService"/> implementiert.</summary>
    public IServiceCollection SwapToSqlite<TContextService>(IServiceCollection services)
    {
        // Single throws unless exactly one registered DbContextOptions<T> has a T assignable to
        // TContextService. The service type must therefore map to one context.
        var descriptor = services.Single(d => d.ServiceType.IsGenericType
                                              && d.ServiceType.GetGenericTypeDefinition() == typeof(DbContextOptions<>)
                                              && typeof(TContextService).IsAssignableFrom(d.ServiceType.GenericTypeArguments[0]));
        var builder = (DbContextOptionsBuilder)Activator.CreateInstance(
            typeof(DbContextOptionsBuilder<>).MakeGenericType(descriptor.ServiceType.GenericTypeArguments[0]))!;
        // eigener Cache je Helfer: EF speichert das Modell je Kontexttyp; so baut jeder Test (z. B. jeder WartungV2-Modus) sein eigenes
        builder.UseSqlite(Connection).UseMemoryCache(new MemoryCache(new MemoryCacheOptions()));
        // The old descriptor is removed first, so the container resolves only the SQLite options.
        services.Remove(descriptor);
        services.AddSingleton(descriptor.ServiceType, builder.Options);
        return services;
    }

    public void Dispose() => Connection.Dispose();
}
