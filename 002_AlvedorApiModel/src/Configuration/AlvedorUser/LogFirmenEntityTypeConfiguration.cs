/*
 * Maps LogFirmen with FirmenId as its primary key; nothing else is configured in this mapping.
 */
using Alvedor.Api.Model.Entities.AlvedorUser;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.AlvedorUser
{
  internal class LogFirmenEntityTypeConfiguration : IEntityTypeConfiguration<LogFirmen>
  {
    public void Configure(EntityTypeBuilder<LogFirmen> builder)
    {
      builder.HasKey(e => e.FirmenId);
    }
  }
}
