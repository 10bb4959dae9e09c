/*
 * Sets Id as the primary key of PsBieterkopf; its GruppenKoepfe relationship is configured from
 * the PsBietergruppeBieterkopf side, not here.
 */
using Alvedor.Api.Model.Entities.Preisspiegel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Preisspiegel
{
    internal class PsBieterkopfEntityTypeConfiguration : IEntityTypeConfiguration<PsBieterkopf>
    {
        public void Configure(EntityTypeBuilder<PsBieterkopf> builder)
        {
            builder.HasKey(e => e.Id);
        }
    }
}
