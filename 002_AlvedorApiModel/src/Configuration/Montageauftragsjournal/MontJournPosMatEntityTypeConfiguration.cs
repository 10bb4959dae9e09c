/*
 * Maps MontJournPosMat with key Id and links each material row to one Position through PosKey. The
 * position lists its material rows in Materialien.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournPosMatEntityTypeConfiguration : IEntityTypeConfiguration<MontJournPosMat>
    {
        public void Configure(EntityTypeBuilder<MontJournPosMat> builder)
        {
            builder.HasKey(e => e.Id);

			// Position
			builder.HasOne(d => d.Position)
				.WithMany(p => p.Materialien)
				.HasForeignKey(d => d.PosKey);
		}
    }
}
