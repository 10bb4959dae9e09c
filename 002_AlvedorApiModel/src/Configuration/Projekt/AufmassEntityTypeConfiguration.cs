/*
 * Maps Aufmass with AufmassKey as primary key and stores its UpsizeTs property in the column
 * upsize_ts.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class AufmassEntityTypeConfiguration : IEntityTypeConfiguration<Aufmass>
    {
        public void Configure(EntityTypeBuilder<Aufmass> builder)
        {
            // AufmassKey matches neither Id nor AufmassId, so EF Core's key convention would not
            // find it.
            builder.HasKey(e => e.AufmassKey);
            builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");
        }
    }
}
