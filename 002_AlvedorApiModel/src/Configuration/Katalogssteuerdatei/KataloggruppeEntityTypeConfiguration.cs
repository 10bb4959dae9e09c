/*
 * Maps Kataloggruppe with IdKatalogGruppe as its primary key; no columns or relations are
 * configured beyond that.
 */
using Alvedor.Api.Model.Entities.Katalogssteuerdatei;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Katalogssteuerdatei
{
  internal class KataloggruppeEntityTypeConfiguration : IEntityTypeConfiguration<Kataloggruppe>
  {
    public void Configure(EntityTypeBuilder<Kataloggruppe> builder)
    {
      builder.HasKey(e => e.IdKatalogGruppe);
    }
  }
}
