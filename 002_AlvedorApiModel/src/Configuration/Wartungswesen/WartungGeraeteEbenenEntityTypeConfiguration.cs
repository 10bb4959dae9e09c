/*
 * Maps WartungGeraeteEbenen to WartungsGeraeteEbenen and links each level to the WartungAnlage it
 * belongs to through the FkAnlagenNr column.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class WartungGeraeteEbenenEntityTypeConfiguration : IEntityTypeConfiguration<WartungGeraeteEbenen>
{
    public void Configure(EntityTypeBuilder<WartungGeraeteEbenen> builder)
    {
        builder.ToTable("WartungsGeraeteEbenen");
        builder.HasKey(a => a.Id);
        builder.Property(e => e.AnlagenNummer).HasColumnName("FkAnlagenNr");
        // WartungAnlageEntityTypeConfiguration declares this same relationship from the Anlage
        // side; both must use AnlagenNummer, or EF Core is given conflicting setups.
        builder.HasOne(d => d.Anlage).WithMany(p => p.Ebenen).HasForeignKey(d => d.AnlagenNummer);
    }
}
