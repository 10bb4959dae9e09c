/*
 * Maps LogGruppenZugang as a link row between one Benutzer, found via BenutzerId, and one Gruppe,
 * found via GruppenId; both sides list their rows in GruppenZugaenge.
 */
using Alvedor.Api.Model.Entities.AlvedorUser;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.AlvedorUser
{
  internal class LogGruppenZugangEntityTypeConfiguration : IEntityTypeConfiguration<LogGruppenZugang>
  {
    public void Configure(EntityTypeBuilder<LogGruppenZugang> builder)
    {
      // With its own Id key, this mapping does not stop two rows for the same user and group.
      builder.HasKey(e => e.Id);

      builder.HasOne(d => d.Benutzer)
          .WithMany(p => p.GruppenZugaenge)
          .HasForeignKey(d => d.BenutzerId);

      builder.HasOne(d => d.Gruppe)
          .WithMany(p => p.GruppenZugaenge)
          .HasForeignKey(d => d.GruppenId);
    }
  }
}
