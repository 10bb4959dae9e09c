/*
 * Maps Vergleich with key Id and stores its UpsizeTs in the column upsize_ts, the same renaming
 * used for Aufmass, RegiePos and RegiePosBilder.
 */
using Alvedor.Api.Model.Entities.Referenzdaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Referenzdaten
{
    internal class VergleichEntityTypeConfiguration : IEntityTypeConfiguration<Vergleich>
    {
        public void Configure(EntityTypeBuilder<Vergleich> builder)
        {
            builder.HasKey(e => e.Id);
            builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");
        }
    }
}
