/*
 * Maps the Arbeitszeit table for Entity Framework Core as a single table-per-hierarchy. Every
 * subtype shares the table, and the VorgangsArt column decides which class a row becomes. The
 * outer Configure sets the key, renames three columns and wires the navigations shared by all
 * rows. Each nested configuration adds the one navigation its subtype carries, and every one of
 * them reuses the ProjektNr column as its foreign key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Model.Configuration.Personal;

internal class ArbeitszeitEntityTypeConfiguration : IEntityTypeConfiguration<Entities.Personal.Arbeitszeit>, Contracts.IWartungV1
{
    public void Configure(EntityTypeBuilder<Entities.Personal.Arbeitszeit> builder)
    {
        builder.HasKey(e => e.ArbeitsZeitId);
        // These property names differ from the stored column names, so the column is named
        // explicitly. Without it, EF Core would query a column named after the property.
        builder.Property(e => e.LohnArtId).HasColumnName("LohnArt");
        builder.Property(e => e.TaetigkeitenId).HasColumnName("fkTaetigkeitenId");
        builder.Property(e => e.MontJournMonteureStundenId).HasColumnName("FkMontJournMonteureStundenId");

        // The navigations are one-way: WithMany() with no argument gives the principal no
        // collection back to Arbeitszeit.
        builder.HasOne(e => e.Personal).WithMany().HasForeignKey(e => e.PersonalNr);

        builder.HasOne(e => e.MontJournMonteureStunden).WithMany().HasForeignKey(e => e.MontJournMonteureStundenId);

        builder.HasOne(e => e.Lohnart).WithMany().HasForeignKey(e => e.LohnArtId);

        // The stored value picks the class EF Core materializes. For example, a row holding
        // WartungAuftragV1 loads as ArbeitszeitWartungAuftrag and gets its WartungAuftrag
        // navigation from the nested configuration below. Keine yields the base Arbeitszeit.
        builder.HasDiscriminator(a => a.VorgangsArt)
            .HasValue<ArbeitszeitProjekt>(ArbeitszeitVorgangsart.Projekt)
            .HasValue<ArbeitszeitRegie>(ArbeitszeitVorgangsart.Regie)
            .HasValue<ArbeitszeitWartungAnlage>(ArbeitszeitVorgangsart.WartungAnlage)
            .HasValue<Arbeitszeit>(ArbeitszeitVorgangsart.Keine)
            .HasValue<ArbeitszeitWartungAuftrag>(ArbeitszeitVorgangsart.WartungAuftragV1)
            .HasValue<ArbeitszeitWartungAuftragV2>(ArbeitszeitVorgangsart.WartungAuftragV2);
    }

    internal class ArbeitszeitProjektEntityTypeConfiguration : IEntityTypeConfiguration<ArbeitszeitProjekt>
    {
        public void Configure(EntityTypeBuilder<ArbeitszeitProjekt> builder)
        {
            // ProjektNr serves as the foreign key in all five subtypes. The same number therefore
            // points into a different principal table depending on the row's VorgangsArt.
            builder.HasOne(d => d.Projekt).WithMany().HasForeignKey(d => d.ProjektNr);
        }
    }

    internal class ArbeitszeitRegieEntityTypeConfiguration : IEntityTypeConfiguration<ArbeitszeitRegie>
    {
        public void Configure(EntityTypeBuilder<ArbeitszeitRegie> builder)
        {
            builder.HasOne(d => d.Regie).WithMany().HasForeignKey(d => d.ProjektNr);
        }
    }

    internal class ArbeitszeitWartungAnlageEntityTypeConfiguration : IEntityTypeConfiguration<ArbeitszeitWartungAnlage>
    {
        public void Configure(EntityTypeBuilder<ArbeitszeitWartungAnlage> builder)
        {
            builder.HasOne(d => d.WartungAnlage).WithMany().HasForeignKey(d => d.ProjektNr);
        }
    }

    internal class ArbeitszeitWartungAuftragEntityTypeConfiguration : IEntityTypeConfiguration<ArbeitszeitWartungAuftrag>
    {
        public void Configure(EntityTypeBuilder<ArbeitszeitWartungAuftrag> builder)
        {
            builder.HasOne(d => d.WartungAuftrag).WithMany().HasForeignKey(d => d.ProjektNr);
        }
    }

    internal class ArbeitszeitWartungAuftragV2EntityTypeConfiguration : IEntityTypeConfiguration<ArbeitszeitWartungAuftragV2>
    {
        public void Configure(EntityTypeBuilder<ArbeitszeitWartungAuftragV2> builder)
        {
            builder.HasOne(d => d.WartungAuftragV2).WithMany().HasForeignKey(d => d.ProjektNr);
        }
    }
}
