/*
 * Maps UBRahmen with RahmenNr as its primary key, so each RahmenNr value identifies one row;
 * nothing else is configured.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Katalogssteuerdatei;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Katalogssteuerdatei
{
  internal class UbrahmenEntityTypeConfiguration : IEntityTypeConfiguration<UBRahmen>
  {
    public void Configure(EntityTypeBuilder<UBRahmen> builder)
    {
      builder.HasKey(e => e.RahmenNr);
    }
  }
}
