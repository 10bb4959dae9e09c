/*
 * Maps requested appointments keyed by Id, each belonging to one address through AdrNrGes and
 * listed in that address's Wunschtermine collection.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrWunschterminEntityTypeConfiguration : IEntityTypeConfiguration<AdrWunschtermin>
{
    public void Configure(EntityTypeBuilder<AdrWunschtermin> builder)
    {
        builder.HasKey(e => e.Id);
        builder.HasOne(d => d.Adresse).WithMany(p => p.Wunschtermine).HasForeignKey(d => d.AdrNrGes);
    }
}
