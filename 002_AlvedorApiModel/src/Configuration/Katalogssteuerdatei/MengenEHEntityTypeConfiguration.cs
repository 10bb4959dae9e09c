/*
 * Maps MengenEH with MengenD5 as its primary key, so each MengenD5 value must be unique.
 */
using Alvedor.Api.Model.Entities.Katalogssteuerdatei;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Katalogssteuerdatei
{
  internal class MengenEHEntityTypeConfiguration : IEntityTypeConfiguration<MengenEH>
  {
    public void Configure(EntityTypeBuilder<MengenEH> builder)
    {
      builder.HasKey(e => e.MengenD5);
    }
  }
}
