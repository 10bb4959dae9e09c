/*
 * Maps Rechnung keyed by RechNr, gives AbtNr and the four ArchivFilesRevisionIdMahn properties
 * their own column names, and links each Rechnung to one AdrAdressen and one ErlGrp.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Journal;

using Alvedor.Api.Model.Entities.Journal;

internal class RechnungEntityTypeConfiguration : IEntityTypeConfiguration<Rechnung>
{
    public void Configure(EntityTypeBuilder<Rechnung> builder)
    {
        builder.HasKey(e => e.RechNr);

        // AbtNr is stored in column Abteilung and is also the foreign key of the Abteilung
        // navigation below, so both use one column.
        builder.Property(e => e.AbtNr).HasColumnName("Abteilung");
        builder.Property(e => e.ArchivFilesRevisionIdMahn1).HasColumnName("FkArchivFilesRevisionIdMahn1");
        builder.Property(e => e.ArchivFilesRevisionIdMahn2).HasColumnName("FkArchivFilesRevisionIdMahn2");
        builder.Property(e => e.ArchivFilesRevisionIdMahn3).HasColumnName("FkArchivFilesRevisionIdMahn3");
        builder.Property(e => e.ArchivFilesRevisionIdMahn4).HasColumnName("FkArchivFilesRevisionIdMahn4");

        // No principal key is named, so AdrKuerz must match the primary key of AdrAdressen;
        // WithMany() gives AdrAdressen no collection back.
        builder.HasOne<AdrAdressen>(e => e.Adresse)
            .WithMany().HasForeignKey(p => p.AdrKuerz);

        // The foreign key AbtNr matches the AbtNr key set in the ErlGrp mapping.
        builder.HasOne<ErlGrp>(e => e.Abteilung)
            .WithMany().HasForeignKey(p => p.AbtNr);

    }
}
