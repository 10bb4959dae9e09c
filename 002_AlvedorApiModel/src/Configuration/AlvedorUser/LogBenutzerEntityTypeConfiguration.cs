/*
 * Maps LogBenutzer for Entity Framework Core with key Id, renamed columns for HashedPassword and
 * ResetTokenValidThru, and activities whose EigentuemerId matches the user's Anmeldekuerzel rather
 * than Id, so EF Core treats Anmeldekuerzel as an alternate key.
 */
using Alvedor.Api.Model.Entities.AlvedorUser;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.AlvedorUser
{
  internal class LogBenutzerEntityTypeConfiguration : IEntityTypeConfiguration<LogBenutzer>
  {
    public void Configure(EntityTypeBuilder<LogBenutzer> builder)
    {
      builder.HasKey(e => e.Id);

      builder.Property(a => a.HashedPassword)
              .HasColumnName("Hash");

      // The property and column names differ here, so this mapping is the only link between them.
      builder.Property(a => a.ResetTokenValidThru)
              .HasColumnName("ResetTokenCreated");

      //WorkflowAktivitätseigentümer
      builder.HasMany(e => e.Aktivitaeten)
              .WithOne()
              .HasForeignKey(a => a.EigentuemerId)
              .HasPrincipalKey(b => b.Anmeldekuerzel);

			builder.HasOne(e => e.Adresse)
              .WithMany()
              .HasForeignKey(e => e.AdrNrGes);
		}
  }
}
