/*
 * Maps WflowUnterAktivitaeten as a link between a main activity and a sub-activity, keyed by
 * UnterAktivitaetenKey. The two relationships use separate foreign keys and separate inverse
 * collections, so main and sub links stay distinct.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowUnterAktivitaetenEntityTypeConfiguration : IEntityTypeConfiguration<WflowUnterAktivitaeten>
{
    public void Configure(EntityTypeBuilder<WflowUnterAktivitaeten> builder)
    {
        builder.HasKey( e => e.UnterAktivitaetenKey );

        builder.HasOne(d => d.HauptAktivitaet)
        .WithMany(p => p.UnterAktivitaeten)
        .HasForeignKey(d => d.HauptAktivitaetenId);

        builder.HasOne(d => d.UnterAktivitaet)
        .WithMany(p => p.HauptAktivitaeten)
        .HasForeignKey(d => d.UnterAktivitaetenId);
    }
}
