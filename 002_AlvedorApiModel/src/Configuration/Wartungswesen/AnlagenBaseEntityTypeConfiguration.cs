/*
 * Holds the EF Core mapping shared by the Anlage entity types: the AnlagenNr key, the owner and
 * billing addresses and contacts, and the Abteilung link. It implements no configuration interface
 * itself. The derived configurations call this Configure through base.Configure before adding
 * their own table and relations.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class AnlagenBaseEntityTypeConfiguration<T> where T : AnlageBase
{
    public virtual void Configure(EntityTypeBuilder<T> builder)
    {
        builder.HasKey(e => e.AnlagenNr);

        builder.Property(e => e.AnsprechpartnerIdEigentuemer).HasColumnName("FkAnsprechpartnerIdEigentuemer");
        builder.Property(e => e.AnsprechpartnerIdRechnung).HasColumnName("FkAnsprechpartnerIdRechnung");
        // Address foreign keys are Kuerzel properties stored in columns named without that suffix.
        // For example, AdresseEigentuemerKuerzel is stored in AdresseEigentuemer.
        builder.Property(e => e.AdresseEigentuemerKuerzel).HasColumnName("AdresseEigentuemer");
        builder.HasOne(e => e.AdresseEigentuemer).WithMany().HasForeignKey(a => a.AdresseEigentuemerKuerzel);
        builder.Property(e => e.AdresseRechnungKuerzel).HasColumnName("AdresseRechnung");
        builder.HasOne(e => e.AdresseRechnung).WithMany().HasForeignKey(a => a.AdresseRechnungKuerzel);
        builder.HasOne(e => e.AnsprechpartnerEigentuemer).WithMany().HasForeignKey(e => e.AnsprechpartnerIdEigentuemer);
        builder.HasOne(e => e.AnsprechpartnerRechnung).WithMany().HasForeignKey(e => e.AnsprechpartnerIdRechnung);
        // Abteilungsnummer keeps its default column name, unlike the renamed foreign keys above.
        builder.HasOne(e => e.Abteilung).WithMany().HasForeignKey(e => e.Abteilungsnummer);
    }
}
