/*
 * Configures MontStrgTerminSerieAusnahmen with AusnahmenId as the primary key and stores SerienId
 * in a column named FkSerienId.
 */
using Alvedor.Api.Model.Converters;
using Alvedor.Api.Model.Entities.Termindaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Update.Internal;

namespace Alvedor.Api.Model.Configuration.Termindaten
{
    class MontStrgTerminSerieAusnahmenEntityTypeConfiguration : IEntityTypeConfiguration<MontStrgTerminSerieAusnahmen>
    {
        public void Configure(EntityTypeBuilder<MontStrgTerminSerieAusnahmen> builder)
        {
            builder.HasKey(e => e.AusnahmenId);
            // The property and column names differ, so queries and LINQ filters on SerienId read
            // and write FkSerienId.
            builder.Property(e => e.SerienId).HasColumnName("FkSerienId");
        }
    }
}
