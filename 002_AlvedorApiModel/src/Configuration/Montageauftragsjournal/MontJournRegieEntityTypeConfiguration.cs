/*
 * Links MontJournRegie entries to their Regie record through the inherited VorgangsNr column.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Regie;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournRegieEntityTypeConfiguration : IEntityTypeConfiguration<MontJournRegie>
    {
        public void Configure(EntityTypeBuilder<MontJournRegie> builder)
        {
            // VorgangsNr acts as the foreign key to Regie only for rows whose discriminator is
            // Vorgangsart.Regie.
            builder.HasOne(d => d.Regie)
                   .WithMany()
                   .HasForeignKey(d => d.VorgangsNr);
        }
    }
}
