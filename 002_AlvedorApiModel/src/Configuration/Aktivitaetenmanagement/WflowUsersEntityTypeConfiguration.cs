/*
 * Registers WflowUsers with Entity Framework Core using UserId as the primary key, leaving columns
 * and relationships to conventions.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowUsersEntityTypeConfiguration : IEntityTypeConfiguration<WflowUsers>
{
    public void Configure(EntityTypeBuilder<WflowUsers> builder)
    {
        builder.HasKey( e => e.UserId );
    }
}
