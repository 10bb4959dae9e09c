/*
 * Registers WflowInfos with Entity Framework Core using InfoId as the primary key, and everything
 * else follows conventions.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowInfosEntityTypeConfiguration : IEntityTypeConfiguration<WflowInfos>
{
    public void Configure(EntityTypeBuilder<WflowInfos> builder)
    {
        builder.HasKey( e => e.InfoId );
    }
}
