/*
 * Maps KbuBuchungen, keyed by Id, to its voucher and its department.
 */
using Alvedor.Api.Model.Entities.Barverkauf;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Barverkauf;

internal class KbuBuchungenEntityTypeConfiguration : IEntityTypeConfiguration<KbuBuchungen>
{
    public void Configure(EntityTypeBuilder<KbuBuchungen> builder)
    {
        builder.HasKey(e => e.Id);
        // BelegNr is the foreign key to KbuBelege, which lists its bookings in Buchungen.
        builder.HasOne(d => d.Beleg)
            .WithMany(p => p.Buchungen)
            .HasForeignKey(d => d.BelegNr);

        // AbtNr links to an Abteilung. WithMany() without a navigation keeps the department free
        // of a bookings list.
        builder.HasOne(e => e.Abteilung)
            .WithMany()
            .HasForeignKey(p => p.AbtNr);
    }
}
