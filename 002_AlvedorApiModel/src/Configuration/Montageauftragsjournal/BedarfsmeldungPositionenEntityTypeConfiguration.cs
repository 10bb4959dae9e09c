/*
 * Maps the position rows of a Bedarfsmeldung and links each row to its parent through a renamed
 * foreign-key column.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class BedarfsmeldungPositionenEntityTypeConfiguration : IEntityTypeConfiguration<BedarfsmeldungPositionen>
    {
        public void Configure(EntityTypeBuilder<BedarfsmeldungPositionen> builder)
        {
            builder.HasKey(e => e.IdBedarfsmeldungPositionen);

            // The property name differs from the database column, so it is mapped to
            // FkIdBedarfsmeldung explicitly.
            builder.Property(e => e.BedarfsmeldungId)
                   .HasColumnName("FkIdBedarfsmeldung");

            // Each parent gets many positions, loaded into its Positionen collection.
            builder.HasOne(d => d.Bedarfsmeldung)
                   .WithMany(p => p.Positionen)
                   .HasForeignKey(d => d.BedarfsmeldungId);

        }
    }
}
