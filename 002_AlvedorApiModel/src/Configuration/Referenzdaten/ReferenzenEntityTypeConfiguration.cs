/*
 * Maps Referenzen with Nummer as primary key, a name that EF Core's key convention does not
 * recognise.
 */
using Alvedor.Api.Model.Entities.Referenzdaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Referenzdaten
{
    internal class ReferenzenEntityTypeConfiguration : IEntityTypeConfiguration<Referenzen>
    {
        public void Configure(EntityTypeBuilder<Referenzen> builder)
        {
            builder.HasKey(e => e.Nummer);
        }
    }
}
