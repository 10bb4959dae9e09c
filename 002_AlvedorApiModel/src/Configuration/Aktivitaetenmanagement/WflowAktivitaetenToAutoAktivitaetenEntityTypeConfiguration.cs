/*
 * Maps the join between activities and auto-activities as an explicit entity. Each row carries one
 * AktivitaetenId and one AutoAktivitaetenId, and both sides reach the rows through an
 * AktivitaetenToAutoAktivitaeten collection.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement
{
    /// <summary>
    /// Konfiguration der Entität AktivitaetenToAutoAktivitaeten
    /// </summary>
    internal class WflowAktivitaetenToAutoAktivitaetenEntityTypeConfiguration : IEntityTypeConfiguration<WflowAktivitaetenToAutoAktivitaeten>
    {
        public void Configure(EntityTypeBuilder<WflowAktivitaetenToAutoAktivitaeten> builder)
        {
            // The key is a separate property, not the pair of foreign keys configured below.
            builder.HasKey(e => e.AktivitaetenToAutoAktivitaetenKey);

            builder.HasOne(d => d.Aktivitaet)
                .WithMany(p => p.AktivitaetenToAutoAktivitaeten)
                .HasForeignKey(d => d.AktivitaetenId);

            builder.HasOne(d => d.AutoAktivitaet)
                .WithMany(p => p.AktivitaetenToAutoAktivitaeten)
                .HasForeignKey(d => d.AutoAktivitaetenId);
        }
    }
}
