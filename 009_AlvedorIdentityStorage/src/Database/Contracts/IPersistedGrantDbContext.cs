/*
 * Extends the IdentityServer4 persisted-grant context contract with a SubjectCache set and the
 * DbContext Add, Attach and Remove methods, so callers can track entity changes through this
 * interface alone.
 */
using System.Diagnostics.CodeAnalysis;
using Alvedor.Identity.Storage.Database;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace Alvedor.Identity.Storage.Database.Contracts
{
    public interface IPersistedGrantDbContext : IdentityServer4.EntityFramework.Interfaces.IPersistedGrantDbContext
    {
        DbSet<SubjectCache> Subjects { get; }

        EntityEntry<TEntity> Add<TEntity>(TEntity entity) where TEntity : class;
        EntityEntry<TEntity> Attach<TEntity>(TEntity entity) where TEntity : class;
        EntityEntry<TEntity> Remove<TEntity>([NotNull] TEntity entity) where TEntity : class;
    }
}
