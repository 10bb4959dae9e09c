/*
 * Sets GruppenId as the primary key of PsBietergruppen, and PsBietergruppeBieterkopf rows point at
 * that key through their own GruppenId foreign key.
 */
using Alvedor.Api.Model.Entities.Preisspiegel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Preisspiegel
{
    internal class PsBietergruppenEntityTypeConfiguration : IEntityTypeConfiguration<PsBietergruppen>
    {
        public void Configure(EntityTypeBuilder<PsBietergruppen> builder)
        {
            builder.HasKey(e => e.GruppenId);
        }
    }
}
