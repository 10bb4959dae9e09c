/*
 * Tells EF Core that TextRechKey identifies each AdrTextRecherche row; no other mapping is
 * configured here.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrTextRechercheEntityTypeConfiguration : IEntityTypeConfiguration<AdrTextRecherche>
{
    public void Configure(EntityTypeBuilder<AdrTextRecherche> builder)
    {
        builder.HasKey(e => e.TextRechKey);
    }
}
