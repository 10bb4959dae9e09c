/*
 * Sets VerteilerId as the primary key of AdrVerteiler; no relationships or column names are
 * configured here.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrVerteilerEntityTypeConfiguration : IEntityTypeConfiguration<AdrVerteiler>
{
    public void Configure(EntityTypeBuilder<AdrVerteiler> builder)
    {
        builder.HasKey(e => e.VerteilerId);
    }
}
