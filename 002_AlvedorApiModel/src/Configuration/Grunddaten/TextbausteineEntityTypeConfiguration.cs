/*
 * Keys Textbausteine by TextKey and stores VerzeichnisId in the column FkIdVz, which backs the
 * foreign key that KategorienVerzeichnisStrukturTextbausteine declares on this property.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class TextbausteineEntityTypeConfiguration : IEntityTypeConfiguration<Textbausteine>
{
    public void Configure(EntityTypeBuilder<Textbausteine> builder)
    {
        builder.HasKey(e => e.TextKey);

        builder.Property(e => e.VerzeichnisId)
            .HasColumnName("FkIdVz");
    }
}
