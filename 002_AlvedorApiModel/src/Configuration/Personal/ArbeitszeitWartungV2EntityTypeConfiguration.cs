/*
 * Maps Arbeitszeit with the same key, column names and one-way navigations as the configuration
 * marked IWartungV1, but is marked IWartungV2 instead. It assigns the two Wartung auftrag
 * discriminator values the other way round and declares no subtype navigations itself.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Model.Configuration.Personal;

internal class ArbeitszeitWartungV2EntityTypeConfiguration : IEntityTypeConfiguration<Entities.Personal.Arbeitszeit>, Contracts.IWartungV2
{
    public void Configure(EntityTypeBuilder<Entities.Personal.Arbeitszeit> builder)
    {
        builder.HasKey(e => e.ArbeitsZeitId);
        builder.Property(e => e.LohnArtId).HasColumnName("LohnArt");
        builder.Property(e => e.TaetigkeitenId).HasColumnName("fkTaetigkeitenId");
        builder.Property(e => e.MontJournMonteureStundenId).HasColumnName("FkMontJournMonteureStundenId");

        builder.HasOne(e => e.Personal).WithMany().HasForeignKey(e => e.PersonalNr);

        builder.HasOne(e => e.MontJournMonteureStunden).WithMany().HasForeignKey(e => e.MontJournMonteureStundenId);

        builder.HasOne(e => e.Lohnart).WithMany().HasForeignKey(e => e.LohnArtId);

        // Here a stored WartungAuftragV1 value materializes ArbeitszeitWartungAuftragV2, and a
        // WartungAuftragV2 value materializes ArbeitszeitWartungAuftrag. The other four values
        // match the IWartungV1 mapping.
        builder.HasDiscriminator(a => a.VorgangsArt)
            .HasValue<ArbeitszeitProjekt>(ArbeitszeitVorgangsart.Projekt)
            .HasValue<ArbeitszeitRegie>(ArbeitszeitVorgangsart.Regie)
            .HasValue<ArbeitszeitWartungAnlage>(ArbeitszeitVorgangsart.WartungAnlage)
            .HasValue<Arbeitszeit>(ArbeitszeitVorgangsart.Keine)
            .HasValue<ArbeitszeitWartungAuftragV2>(ArbeitszeitVorgangsart.WartungAuftragV1)
            .HasValue<ArbeitszeitWartungAuftrag>(ArbeitszeitVorgangsart.WartungAuftragV2);
    }
}
