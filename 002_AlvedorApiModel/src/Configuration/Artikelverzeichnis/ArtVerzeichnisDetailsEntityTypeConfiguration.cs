/*
 * Maps ArtVerzeichnisDetails with IdDetails as key, a name EF Core would not find by convention.
 * VerzeichnisId is stored in the FkIdVz column.
 */
using Alvedor.Api.Model.Entities.Artikelverzeichnis;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Artikelverzeichnis;

internal class ArtVerzeichnisDetailsEntityTypeConfiguration : IEntityTypeConfiguration<ArtVerzeichnisDetails>
{
    public void Configure(EntityTypeBuilder<ArtVerzeichnisDetails> builder)
    {
        builder.HasKey(e => e.IdDetails);
        // This is the foreign key that ArtVerzeichnisStruktur.VerzeichnisDetails uses.
        builder.Property(e => e.VerzeichnisId).HasColumnName("FkIdVz");
    }
}
