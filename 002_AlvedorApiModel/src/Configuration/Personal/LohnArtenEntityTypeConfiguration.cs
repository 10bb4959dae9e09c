/*
 * Declares LohnArt as the primary key of LohnArten, the key that Arbeitszeit and
 * TaetigkeitenLohnarten reference through their own foreign keys.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Alvedor.Api.Model.Entities.Personal;

namespace Alvedor.Api.Model.Configuration.Personal;

internal class LohnArtenEntityTypeConfiguration : IEntityTypeConfiguration<LohnArten>
{
    public void Configure(EntityTypeBuilder<LohnArten> builder)
    {
        builder.HasKey(e => e.LohnArt);
    }
}
