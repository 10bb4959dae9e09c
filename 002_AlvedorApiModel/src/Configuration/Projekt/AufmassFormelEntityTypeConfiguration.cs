/*
 * Sets AufmassFormelId as the primary key of AufmassFormel and configures nothing more for the
 * type here.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class AufmassFormelEntityTypeConfiguration : IEntityTypeConfiguration<AufmassFormel>
    {
        public void Configure(EntityTypeBuilder<AufmassFormel> builder)
        {
            builder.HasKey(e => e.AufmassFormelId);
        }
    }
}
