/*
 * Registers Id as the primary key of AlvedorLizenz when the EF Core model is built; every other
 * column follows EF Core naming conventions.
 */
using Alvedor.Api.Model.Entities.Archivdaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Archivdaten;

internal class AlvedorLizenzEntityTypeConfiguration : IEntityTypeConfiguration<AlvedorLizenz>
{
    public void Configure(EntityTypeBuilder<AlvedorLizenz> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
