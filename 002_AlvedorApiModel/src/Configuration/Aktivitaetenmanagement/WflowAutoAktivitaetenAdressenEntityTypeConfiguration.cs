/*
 * Maps WflowAutoAktivitaetenAdressen for Entity Framework Core: each address row is keyed by
 * AdressId and belongs to one automatic activity through AutoAktivitaetenId, listed in that
 * activity's AutoAktivitaetenAdressen collection.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowAutoAktivitaetenAdressenEntityTypeConfiguration : IEntityTypeConfiguration<WflowAutoAktivitaetenAdressen>
{
    public void Configure(EntityTypeBuilder<WflowAutoAktivitaetenAdressen> builder)
    {
        builder.HasKey( e => e.AdressId );

        builder.HasOne(d => d.AutoAktivitaet)
        .WithMany(p => p.AutoAktivitaetenAdressen)
        .HasForeignKey(d => d.AutoAktivitaetenId);
    }
}
