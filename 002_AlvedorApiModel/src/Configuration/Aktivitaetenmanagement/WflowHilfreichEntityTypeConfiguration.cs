/*
 * Maps WflowHilfreich to the table wflowHilfreich with Id as the key, and the explicit table name
 * overrides the name Entity Framework Core would otherwise derive.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowHilfreichEntityTypeConfiguration : IEntityTypeConfiguration<WflowHilfreich>
{
    public void Configure(EntityTypeBuilder<WflowHilfreich> builder)
    {
        builder.HasKey( e => e.Id );

        builder.ToTable("wflowHilfreich");
    }
}
