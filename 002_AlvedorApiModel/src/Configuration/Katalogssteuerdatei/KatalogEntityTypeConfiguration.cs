/*
 * Maps Katalog with LNr as its primary key, so each LNr value identifies exactly one row.
 */
using Alvedor.Api.Model.Entities.Katalogssteuerdatei;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Katalogssteuerdatei
{
  internal class KatalogEntityTypeConfiguration : IEntityTypeConfiguration<Katalog>
  {
    public void Configure(EntityTypeBuilder<Katalog> builder)
    {
      builder.HasKey(e => e.LNr);
    }
  }
}
