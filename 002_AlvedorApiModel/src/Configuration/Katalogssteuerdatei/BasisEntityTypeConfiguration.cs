/*
 * Maps Basis with key Id and binds SchPfad1 through SchPfad6 to the columns Sch_Pfad1 through
 * Sch_Pfad6, whose names contain an underscore.
 */
using Alvedor.Api.Model.Entities.Katalogssteuerdatei;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Katalogssteuerdatei
{
  internal class BasisEntityTypeConfiguration : IEntityTypeConfiguration<Basis>
  {
    public void Configure(EntityTypeBuilder<Basis> builder)
    {
      builder.HasKey(e => e.Id);

      // Without this, EF Core would look for a column named SchPfad1; each of the six mappings
      // follows this pattern.
      builder.Property(e => e.SchPfad1)
        .HasColumnName("Sch_Pfad1");

      builder.Property(e => e.SchPfad2)
        .HasColumnName("Sch_Pfad2");

      builder.Property(e => e.SchPfad3)
        .HasColumnName("Sch_Pfad3");

      builder.Property(e => e.SchPfad4)
        .HasColumnName("Sch_Pfad4");

      builder.Property(e => e.SchPfad5)
        .HasColumnName("Sch_Pfad5");
      builder.Property(e => e.SchPfad6)
        .HasColumnName("Sch_Pfad6");
    }
  }
}
