/*
 * Maps WartungTermine to the table WartungsTermine, keyed by Id. Four reference properties are
 * renamed to their Fk-prefixed columns. MontStrgTermine is both the stored column
 * FkMontStrgTermine and the foreign key of Termin.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    internal class WartungTermineEntityTypeConfiguration : IEntityTypeConfiguration<WartungTermine>
    {
        public void Configure(EntityTypeBuilder<WartungTermine> builder)
        {
            builder.ToTable("WartungsTermine");
            builder.HasKey(a => a.Id);
            builder.Property(e => e.AnlagenNummer).HasColumnName("FkAnlagenNr");
            builder.Property(e => e.MontStrgTermine).HasColumnName("FkMontStrgTermine");
            builder.Property(e => e.VertragsNummer).HasColumnName("FkVertragsNr");
            builder.Property(e => e.RahmenAnlagenNummer).HasColumnName("FkRahmenAnlagenNr");

            // MontStrgTermine is an int?, so EF treats this link as optional, and a null leaves
            // Termin empty.
            builder.HasOne(d => d.Termin)
                .WithMany()
                .HasForeignKey(d => d.MontStrgTermine);
        }
    }
}
