/*
 * Maps MontJournPosLager with key Id and stores PosKey in the column fk_PosKey.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournPosLagerEntityTypeConfiguration : IEntityTypeConfiguration<MontJournPosLager>
    {
        public void Configure(EntityTypeBuilder<MontJournPosLager> builder)
        {
            builder.HasKey(e => e.Id);

            // This sets only the column name; this mapping declares no relationship to a position.
            builder.Property(e => e.PosKey)
                .HasColumnName("fk_PosKey");
        }
    }
}
