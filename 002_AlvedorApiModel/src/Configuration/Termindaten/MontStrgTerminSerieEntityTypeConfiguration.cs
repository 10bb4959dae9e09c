/*
 * Configures MontStrgTerminSerie for Entity Framework Core by making SerienId its primary key;
 * every other property is left to convention.
 */
using Alvedor.Api.Model.Converters;
using Alvedor.Api.Model.Entities.Termindaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Termindaten
{
    class MontStrgTerminSerieEntityTypeConfiguration : IEntityTypeConfiguration<MontStrgTerminSerie>
    {
        public void Configure(EntityTypeBuilder<MontStrgTerminSerie> builder)
        {
            builder.HasKey(e => e.SerienId);
        }
    }
}
