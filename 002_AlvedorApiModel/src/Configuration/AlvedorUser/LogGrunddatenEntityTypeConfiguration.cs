/*
 * Maps LogGrunddaten with GrdFeld as its primary key, so each GrdFeld value must be unique and
 * identifies one row.
 */
using Alvedor.Api.Model.Entities.AlvedorUser;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.AlvedorUser
{
  internal class LogGrunddatenEntityTypeConfiguration : IEntityTypeConfiguration<LogGrunddaten>
  {
    public void Configure(EntityTypeBuilder<LogGrunddaten> builder)
    {
      builder.HasKey(e => e.GrdFeld);
    }
  }
}
