/*
 * Maps MontStrg for Entity Framework Core with TerminId as the key and one column name overridden.
 */
namespace Alvedor.Api.Model.Configuration.Termindaten
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Alvedor.Api.Model.Entities.Termindaten;

    internal class MontStrgEntityTypeConfiguration : IEntityTypeConfiguration<MontStrg>
    {
        public void Configure(EntityTypeBuilder<MontStrg> builder)
        {
            builder.HasKey(e => e.TerminId);

            // The column is lowercase with an underscore, so the property name alone would not
            // match it.
            builder.Property(e => e.UpsizeTs).HasColumnName("upsize_ts");
        }
    }
}
