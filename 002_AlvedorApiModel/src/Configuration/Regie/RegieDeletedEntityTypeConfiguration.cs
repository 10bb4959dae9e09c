/*
 * Maps RegieDeleted with its PK property as primary key and sets nothing else for the type in this
 * configuration.
 */
using Alvedor.Api.Model.Entities.Regie;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Regie
{
    internal class RegieDeletedEntityTypeConfiguration : IEntityTypeConfiguration<RegieDeleted>
    {
        public void Configure(EntityTypeBuilder<RegieDeleted> builder)
        {
            builder.HasKey(e => e.PK);
        }
    }
}
