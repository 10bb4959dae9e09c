/*
 * Registers WflowGruppen with Entity Framework Core, keyed by GruppenId; its link rows to Arten
 * are configured from the WflowArtGruppen side.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowGruppenEntityTypeConfiguration : IEntityTypeConfiguration<WflowGruppen>
{
    public void Configure(EntityTypeBuilder<WflowGruppen> builder)
    {
        builder.HasKey( e => e.GruppenId );
    }
}
