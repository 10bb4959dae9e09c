/*
 * Maps AufmassBlatt to its table with AufmassBlattNrId as key. Each row is linked to one parent
 * through AufmassNrId, and the parent lists its rows in its Blaetter collection.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class AufmassBlattEntityTypeConfiguration : IEntityTypeConfiguration<AufmassBlatt>
    {
        public void Configure(EntityTypeBuilder<AufmassBlatt> builder)
        {
            builder.HasKey(e => e.AufmassBlattNrId);
            // Code keeps the name AufmassNrId while the column is FkAufmassNrId; the relationship
            // below refers to the property, not the column.
            builder.Property(e => e.AufmassNrId).HasColumnName("FkAufmassNrId");
            builder.HasOne(d => d.Aufmass)
                .WithMany(p => p.Blaetter)
                .HasForeignKey(d => d.AufmassNrId);
        }
    }
}
