/*
 * Sets PosMatId as the primary key of PosMat; no further mapping is declared, so other properties
 * follow conventions or entity attributes.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class PosMatEntityTypeConfiguration : IEntityTypeConfiguration<PosMat>
    {
        public void Configure(EntityTypeBuilder<PosMat> builder)
        {
            builder.HasKey(e => e.PosMatId);
        }
    }
}
