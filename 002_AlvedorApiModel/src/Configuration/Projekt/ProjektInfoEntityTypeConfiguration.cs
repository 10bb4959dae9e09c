/*
 * Sets ProjInfoId as the primary key of ProjektInfo; no further mapping is declared, so other
 * properties follow conventions or entity attributes.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class ProjektInfoEntityTypeConfiguration : IEntityTypeConfiguration<ProjektInfo>
    {
        public void Configure(EntityTypeBuilder<ProjektInfo> builder)
        {
            builder.HasKey(e => e.ProjInfoId);
        }
    }
}
