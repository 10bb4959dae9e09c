/*
 * Links the V2 maintenance appointment subtype to a RegieWartung record through WartTerminNr, with
 * RegieWartung.Termine as the inverse. It uses the same foreign key property as the WartAuftraege
 * link.
 */
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Termindaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Termindaten
{
    class MontStrgTermineWartungsAuftragV2EntityTypeConfiguration : IEntityTypeConfiguration<MontStrgTermineWartungsAuftragV2>
    {
        public void Configure(EntityTypeBuilder<MontStrgTermineWartungsAuftragV2> builder)
        {
            builder.HasOne<RegieWartung>(d => d.WartungAuftragV2)
                .WithMany(p => p.Termine)
                .HasForeignKey(d => d.WartTerminNr);
        }
    }
}
