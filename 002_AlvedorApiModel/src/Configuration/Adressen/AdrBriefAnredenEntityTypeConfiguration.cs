/*
 * Sets BriefAnredeId as the primary key of AdrBriefAnreden, which addresses reference through
 * their "Briefanrede" column.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrBriefAnredenEntityTypeConfiguration : IEntityTypeConfiguration<AdrBriefAnreden>
{
    public void Configure(EntityTypeBuilder<AdrBriefAnreden> builder)
    {
        builder.HasKey(e => e.BriefAnredeId);
    }
}
