/*
 * Maps WflowVerknuepfungAktivitaeten as keyless, so Entity Framework Core can query its rows but
 * cannot track, insert, update or delete them.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowVerknuepfungAktivitaetenEntityTypeConfiguration : IEntityTypeConfiguration<WflowVerknuepfungAktivitaeten>
{
    public void Configure(EntityTypeBuilder<WflowVerknuepfungAktivitaeten> builder)
    {
        builder.HasNoKey();
    }
}
