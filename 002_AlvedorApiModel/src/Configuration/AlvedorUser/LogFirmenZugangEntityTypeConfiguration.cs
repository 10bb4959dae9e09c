/*
 * Maps LogFirmenZugang as a link row between one Benutzer, found via BenutzerId, and one Firma,
 * found via FirmenId; both sides list their rows in FirmenZugaenge.
 */
using Alvedor.Api.Model.Entities.AlvedorUser;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.AlvedorUser
{
  internal class LogFirmenZugangEntityTypeConfiguration : IEntityTypeConfiguration<LogFirmenZugang>
  {
    public void Configure(EntityTypeBuilder<LogFirmenZugang> builder)
    {
      // With its own Id key, this mapping does not stop two rows for the same user and company.
      builder.HasKey(e => e.Id);

      builder.HasOne(d => d.Benutzer)
          .WithMany(p => p.FirmenZugaenge)
          .HasForeignKey(d => d.BenutzerId);

      builder.HasOne(d => d.Firma)
          .WithMany(p => p.FirmenZugaenge)
          .HasForeignKey(d => d.FirmenId);
    }
  }
}
