/*
 * Configures MontStrgTerminVerschiebungMm with AutoId as its own primary key, so one TerminId can
 * occur in many rows, and maps TerminId to a column named FkTerminId.
 */
using Alvedor.Api.Model.Converters;
using Alvedor.Api.Model.Entities.Termindaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Update.Internal;

namespace Alvedor.Api.Model.Configuration.Termindaten
{
    class MontStrgTerminVerschiebungMmEntityTypeConfiguration : IEntityTypeConfiguration<MontStrgTerminVerschiebungMm>
    {
        public void Configure(EntityTypeBuilder<MontStrgTerminVerschiebungMm> builder)
        {
            builder.HasKey(e => e.AutoId);
            // Any raw SQL or column-based index has to use FkTerminId, because only the C#
            // property is named TerminId.
            builder.Property(e => e.TerminId).HasColumnName("FkTerminId");
        }
    }
}
