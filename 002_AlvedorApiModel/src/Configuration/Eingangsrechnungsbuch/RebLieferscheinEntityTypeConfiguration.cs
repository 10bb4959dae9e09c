/*
 * Maps delivery notes with LieferscheinId as key in PkLieferschein.
 */
using Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Eingangsrechnungsbuch;

/// <summary>
/// Tabelle Eingangsrechnungsbuch.Lieferschein
/// </summary>
internal class RebLieferscheinEntityTypeConfiguration : IEntityTypeConfiguration<RebLieferschein>
{
    public void Configure(EntityTypeBuilder<RebLieferschein> builder)
    {
        // --> PRIMARY_KEY
        builder.HasKey(e => e.LieferscheinId);
        builder.Property(e => e.LieferscheinId).HasColumnName("PkLieferschein");

        // BuchungId is bound to FkBuchung only as a plain column, because no relation to
        // RebBuchung is declared in this configuration.
        builder.Property(e => e.BuchungId).HasColumnName("FkBuchung");
    }
}
