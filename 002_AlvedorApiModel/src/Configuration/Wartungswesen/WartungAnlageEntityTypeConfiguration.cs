/*
 * Maps WartungAnlage onto the WartungsAnlagen table on top of the base class's mapping, and
 * declares its one-to-many links to projects, contracts, intervals and levels.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class WartungAnlageEntityTypeConfiguration : PhysicalAnlageBaseEntityTypeConfiguration<WartungAnlage>, IEntityTypeConfiguration<WartungAnlage>
{
    public override void Configure(EntityTypeBuilder<WartungAnlage> builder)
    {
        // Runs first, so the table name and column settings below replace any that the base makes
        // for the same items.
        base.Configure(builder);
        builder.ToTable("WartungsAnlagen");
        builder.Property(e => e.GruppenanlageNr).HasColumnName("fkGruppenanlage");
        builder.HasMany(e => e.Projekte).WithOne(a => a.WartungAnlage).HasForeignKey(d => d.AnlagenNr);
        // WithOne() without a lambda means the contract entity has no navigation back; it carries
        // only AnlagenNummer.
        builder.HasMany(e => e.Vertraege).WithOne().HasForeignKey(d => d.AnlagenNummer);
        builder.HasMany(e => e.Intervalle).WithOne(a => a.WartungAnlage).HasForeignKey(d => d.AnlagenNummer);
        builder.HasMany(e => e.Ebenen).WithOne(a => a.Anlage).HasForeignKey(d => d.AnlagenNummer);
    }
}
