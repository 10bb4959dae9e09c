/*
 * Links appointments of the MontStrgTermineWartungsAuftrag subtype to a WartAuftraege maintenance
 * order through WartTerminNr, with WartAuftraege.Termine listing the appointments of each order.
 */
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Entities.Wartung;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Termindaten
{
    class MontStrgTermineWartungsAuftragEntityTypeConfiguration : IEntityTypeConfiguration<MontStrgTermineWartungsAuftrag>
    {
        public void Configure(EntityTypeBuilder<MontStrgTermineWartungsAuftrag> builder)
        {
            builder.HasOne<WartAuftraege>(d => d.WartungsAuftrag)
                .WithMany(p => p.Termine)
                .HasForeignKey(d => d.WartTerminNr);
        }
    }
}
