/*
 * Maps MontJournMonteureStunden rows. Each row belongs to one MontJourn and points at a Personal
 * record, a Lohnart and a Taetigkeit. Only the MontJourn side has a collection back.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Personal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournMonteureStundenEntityTypeConfiguration : IEntityTypeConfiguration<Entities.Montageauftragsjournal.MontJournMonteureStunden>
    {
        public void Configure(EntityTypeBuilder<Entities.Montageauftragsjournal.MontJournMonteureStunden> builder)
        {
            // The table name is set explicitly, so queries target MontJournMonteureStundenId
            // rather than a name EF would derive.
            builder.ToTable("MontJournMonteureStundenId");

            builder.HasKey(e => e.MontJournMonteureStundenId);

            builder.Property(e => e.MontJournId)
                   .HasColumnName("FkMontJournId");

            builder.Property(e => e.TaetigkeitenId)
                   .HasColumnName("FkTaetigkeitenId");

            // LohnartId is renamed to the Lohnart column and narrowed to smallint, and the Lohnart
            // navigation below uses it as its foreign key.
            builder.Property(e => e.LohnartId)
                   .HasColumnName("Lohnart")
                   .HasColumnType("smallint");

            // PersNr links each row to its Personal record, and WithMany() leaves Personal without
            // a collection of these rows.
            builder.HasOne(e => e.Personal)
                   .WithMany()
                   .HasForeignKey(e => e.PersNr);

            builder.HasOne(d => d.MontJourn)
                   .WithMany(p => p.MonteureStunden)
                   .HasForeignKey(d => d.MontJournId);

            builder.HasOne(d => d.Lohnart)
                   .WithMany()
                   .HasForeignKey(d => d.LohnartId);

            builder.HasOne(d => d.Taetigkeit)
                   .WithMany()
                   .HasForeignKey(d => d.TaetigkeitenId);
        }
    }
}
