/*
 * Maps address assignments for the Anlage, Gruppe and Rahmen levels into the single table
 * WartungsAdresszuordnungen, using EF Core table-per-hierarchy inheritance. The Anlagenart column
 * decides which subclass each row becomes.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class WartungAdresszuordnungenEntityTypeConfiguration : IEntityTypeConfiguration<WartungAdresszuordnungen>
{
    public void Configure(EntityTypeBuilder<WartungAdresszuordnungen> builder)
    {
        builder.ToTable("WartungsAdresszuordnungen");

        builder.HasKey(a => a.Id);

        // RolleId is stored in column Rolle and AnsprechpartnerId in FkAnsprechpartnerId, while
        // AdrNrGes keeps its own name.
        builder.Property(a => a.RolleId).HasColumnName("Rolle");
        builder.HasOne(a => a.Rolle).WithMany().HasForeignKey(a => a.RolleId);
        builder.HasOne(a => a.Adresse).WithMany().HasForeignKey(a => a.AdrNrGes);
        builder.Property(a => a.AnsprechpartnerId).HasColumnName("FkAnsprechpartnerId");
        builder.HasOne(a => a.Ansprechpartner).WithMany().HasForeignKey(a => a.AnsprechpartnerId);

        // Anlage, Gruppe and Rahmen select the matching subclass, and the base type itself is
        // given (Anlagenart)99. Rows whose Anlagenart holds any other value match none of these
        // four types.
        builder
            .HasDiscriminator<Anlagenart>("Anlagenart")
            .HasValue<WartungAdresszuordnungenWartungAnlage>(Anlagenart.Anlage)
            .HasValue<WartungAdresszuordnungenGruppenanlage>(Anlagenart.Gruppe)
            .HasValue<WartungAdresszuordnungenRahmenanlage>(Anlagenart.Rahmen)
            .HasValue<WartungAdresszuordnungen>((Anlagenart)99);
    }
}
