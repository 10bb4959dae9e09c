/*
 * Maps KataloggruppenArtikelauswahl with IdKataloggruppeArtikelauswahl as its primary key, so each
 * value identifies one row; nothing else is configured here.
 */
using Alvedor.Api.Model.Entities.Katalogssteuerdatei;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Katalogssteuerdatei
{
  internal class KataloggruppenArtikelauswahlEntityTypeConfiguration : IEntityTypeConfiguration<KataloggruppenArtikelauswahl>
  {
    public void Configure(EntityTypeBuilder<KataloggruppenArtikelauswahl> builder)
    {
      builder.HasKey(e => e.IdKataloggruppeArtikelauswahl);
    }
  }
}
