/*
 * Links MontJournProjekt entries to their Projekt through the inherited VorgangsNr column.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournProjektEntityTypeConfiguration : IEntityTypeConfiguration<MontJournProjekt>
    {
        public void Configure(EntityTypeBuilder<MontJournProjekt> builder)
        {
            // VorgangsNr acts as the foreign key to Projekt only for rows whose discriminator is
            // Vorgangsart.Projekt.
            builder.HasOne(d => d.Projekt)
                   .WithMany()
                   .HasForeignKey(d => d.VorgangsNr);
        }
    }
}
