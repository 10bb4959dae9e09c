/*
 * Binds WartungMessdatenArten to the WartungsMessdatenArten table with Id as its key.
 */
namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Alvedor.Api.Model.Entities.Wartungswesen;

    internal class WartungMessdatenArtenEntityTypeConfiguration : IEntityTypeConfiguration<WartungMessdatenArten>
    {
        public void Configure(EntityTypeBuilder<WartungMessdatenArten> builder)
        {
            builder.ToTable("WartungsMessdatenArten");
            // Only the table name and key are set, so every other column keeps its property's
            // name.
            builder.HasKey(a => a.Id);
        }
    }
}
