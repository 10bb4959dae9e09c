/*
 * Maps Burgerle with LfdNummer as its primary key, so each row needs a distinct LfdNummer; nothing
 * else is configured.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Katalogssteuerdatei;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Katalogssteuerdatei
{
  internal class BurgerleEntityTypeConfiguration : IEntityTypeConfiguration<Burgerle>
  {
    public void Configure(EntityTypeBuilder<Burgerle> builder)
    {
      builder.HasKey(e => e.LfdNummer);
    }
  }
}
