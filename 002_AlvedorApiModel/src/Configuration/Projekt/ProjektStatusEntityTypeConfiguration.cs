/*
 * Sets Id as the primary key of ProjektStatus; no relationships or column mappings are declared,
 * so everything else follows conventions or attributes.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class ProjektStatusEntityTypeConfiguration : IEntityTypeConfiguration<ProjektStatus>
    {
        public void Configure(EntityTypeBuilder<ProjektStatus> builder)
        {
            builder.HasKey(e => e.Id);
        }
    }
}
