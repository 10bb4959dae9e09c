/*
 * Maps LogRechte with Id as its primary key; no other columns or relationships are configured
 * here.
 */
using Alvedor.Api.Model.Entities.AlvedorUser;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.AlvedorUser
{
  internal class LogRechteEntityTypeConfiguration : IEntityTypeConfiguration<LogRechte>
  {
    public void Configure(EntityTypeBuilder<LogRechte> builder)
    {
      builder.HasKey(e => e.Id);
    }
  }
}
