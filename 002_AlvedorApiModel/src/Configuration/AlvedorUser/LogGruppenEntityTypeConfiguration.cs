/*
 * Maps LogGruppen with Id as its primary key; no other columns or relationships are configured
 * here.
 */
using Alvedor.Api.Model.Entities.AlvedorUser;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.AlvedorUser
{
  internal class LogGruppenEntityTypeConfiguration : IEntityTypeConfiguration<LogGruppen>
  {
    public void Configure(EntityTypeBuilder<LogGruppen> builder)
    {
      builder.HasKey(e => e.Id);
    }
  }
}
