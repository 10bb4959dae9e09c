/*
 * Entity Framework context for IdentityServer4 persisted grants, stored in the
 * IdentityPersistedGrant schema, with an added SubjectCache table. The constructor keeps an
 * optional logger and connection interceptor. OnConfiguring registers that interceptor only when
 * one was supplied, then defers to the base. OnModelCreating adds a composite index after the base
 * model is built.
 */
using System;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.Options;
using Alvedor.Api.Model;
using Alvedor.Identity.Storage.Database.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.Logging;

namespace Alvedor.Identity.Storage.Database;

public class PersistedGrantDbContext : PersistedGrantDbContext<PersistedGrantDbContext>, IPersistedGrantDbContext
{
    private readonly ILogger<PersistedGrantDbContext>? _logger;
    private readonly IAlvedorConnectionInterceptor? _connectionInterceptor;

    public DbSet<SubjectCache> Subjects { get; set; }

    /// <summary>
    /// Both extra dependencies default to null, so the context can be built from options alone, and
    /// the schema name is fixed here rather than read from configuration.
    /// </summary>
    public PersistedGrantDbContext(DbContextOptions<PersistedGrantDbContext> options,
        ILogger<PersistedGrantDbContext>? logger = default,
        IAlvedorConnectionInterceptor? connectionInterceptor = default) : base(options,
        new OperationalStoreOptions { DefaultSchema = "IdentityPersistedGrant" })
    {
        _logger = logger;
        _connectionInterceptor = connectionInterceptor;
    }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        _logger?.LogTrace("{Method} ({optionsBuilder})", nameof(OnConfiguring), optionsBuilder);

        if (_connectionInterceptor != null)
        {
            optionsBuilder.AddInterceptors(_connectionInterceptor);
        }

        base.OnConfiguring(optionsBuilder);
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // The base mapping is applied first. The index on Verbindung then Benutzername serves
        // lookups that filter on Verbindung alone or on both.
        base.OnModelCreating(modelBuilder);

        modelBuilder.Entity<SubjectCache>().HasIndex(s => new { s.Verbindung, s.Benutzername });
    }
}

/// <summary>
/// One row per Id. SerializedClaims keeps the claims as a single string.
/// </summary>
public class SubjectCache
{
    public Guid Id { get; set; }
    public string? Verbindung { get; set; }
    public string? Benutzername { get; set; }
    public string? SerializedClaims { get; set; }
}
