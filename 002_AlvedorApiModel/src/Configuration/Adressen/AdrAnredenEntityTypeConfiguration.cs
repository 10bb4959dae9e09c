/*
 * Sets AnredeId as the primary key of AdrAnreden, the target of the address and contact-person
 * Anrede references.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrAnredenEntityTypeConfiguration : IEntityTypeConfiguration<AdrAnreden>
{
    public void Configure(EntityTypeBuilder<AdrAnreden> builder)
    {
        builder.HasKey(e => e.AnredeId);
    }
}
