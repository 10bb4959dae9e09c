/*
 * Maps WartungGeraete to WartungsGeraete, keyed by GeraeteId rather than Id, with its article list
 * and its group and level references.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class WartungGeraeteEntityTypeConfiguration : IEntityTypeConfiguration<WartungGeraete>
{
    public void Configure(EntityTypeBuilder<WartungGeraete> builder)
    {
        builder.Property(e => e.EbeneId).HasColumnName("FkEbeneId");
        builder.Property(e => e.GruppeId).HasColumnName("FkGruppeId");
        builder.ToTable("WartungsGeraete");
        builder.HasKey(a => a.GeraeteId);
        builder.HasMany(e => e.Artikel).WithOne().HasForeignKey(d => d.GeraeteId);
        // WithMany() takes no lambda here, so groups and levels have no device collection; only
        // GruppeId and EbeneId on the device carry the link.
        builder.HasOne(e => e.Gruppe).WithMany().HasForeignKey(d => d.GruppeId);
        builder.HasOne(e => e.Ebene).WithMany().HasForeignKey(d => d.EbeneId);
    }
}
