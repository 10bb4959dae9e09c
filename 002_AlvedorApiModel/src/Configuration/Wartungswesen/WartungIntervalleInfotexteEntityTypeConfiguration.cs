/*
 * Maps WartungIntervalleInfotexte to the WartungsIntervalleInfotexte table with Id as its key.
 */
namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Alvedor.Api.Model.Entities.Wartungswesen;

    internal class WartungIntervalleInfotexteEntityTypeConfiguration : IEntityTypeConfiguration<WartungIntervalleInfotexte>
    {
        public void Configure(EntityTypeBuilder<WartungIntervalleInfotexte> builder)
        {
            builder.HasKey(a => a.Id);
            builder.ToTable("WartungsIntervalleInfotexte");
            // IntervallId is stored in FkIntervallId, the same column name used by
            // WartungIntervallVertragsPositionen; no relationship is declared for it here.
            builder.Property(e => e.IntervallId).HasColumnName("FkIntervallId");
        }
    }
}
