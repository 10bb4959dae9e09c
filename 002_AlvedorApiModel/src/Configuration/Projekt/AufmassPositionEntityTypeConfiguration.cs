/*
 * Maps AufmassPosition, a row that points to five parents: Blatt, Erlaeuterung, ZeilenText,
 * MassenAufnahme and Position. Three of the foreign key properties get Fk-prefixed column names,
 * while MassenId and PosKey keep their property names.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class AufmassPositionEntityTypeConfiguration : IEntityTypeConfiguration<AufmassPosition>
    {
        public void Configure(EntityTypeBuilder<AufmassPosition> builder)
        {
            builder.HasKey(e => e.AufmassPositionId);
            builder.Property(e => e.AufmassBlattNrId).HasColumnName("FkAufmassBlattNrId");
            builder.Property(e => e.AufmassErlaeuterungId).HasColumnName("FkAufmassErlaeuterungId");
            builder.Property(e => e.AufmassZeilenTextId).HasColumnName("FkAufmassZeilenTextId");

            builder.HasOne(d => d.Blatt)
                .WithMany(p => p.Positionen)
                .HasForeignKey(d => d.AufmassBlattNrId);
            builder.HasOne(d => d.Erlaeuterung)
                .WithMany(p => p.Erlaeuterungen)
                .HasForeignKey(d => d.AufmassErlaeuterungId);
            builder.HasOne(d => d.ZeilenText)
                .WithMany(p => p.Zeilentexte)
                .HasForeignKey(d => d.AufmassZeilenTextId);
            builder.HasOne(d => d.MassenAufnahme)
                .WithMany(p => p.AufmassPosition)
                .HasForeignKey(d => d.MassenId);
            // This link joins on the principal's PosKey instead of its primary key, so EF Core
            // treats PosKey there as an alternate key. That makes PosKey required and unique on
            // that side.
            builder.HasOne(d => d.Position)
                .WithMany(p => p.AufmassPositionen)
                .HasPrincipalKey(p => p.PosKey)
                .HasForeignKey(d => d.PosKey);
        }
    }
}
