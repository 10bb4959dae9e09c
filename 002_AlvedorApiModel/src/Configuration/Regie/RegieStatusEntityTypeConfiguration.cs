/*
 * Sets Id as the primary key of RegieStatus, which is all this configuration defines for the type.
 */
using Alvedor.Api.Model.Entities.Regie;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Regie
{
    internal class RegieStatusEntityTypeConfiguration : IEntityTypeConfiguration<RegieStatus>
    {
        public void Configure(EntityTypeBuilder<RegieStatus> builder)
        {
            builder.HasKey(e => e.Id);
        }
    }
}
