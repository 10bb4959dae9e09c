/*
 * Configures ProjektNachtrag with ProjNachtragId as its key and links each row to its Projekt
 * through ProjNr, declaring no inverse navigation on Projekt.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class ProjektNachtragEntityTypeConfiguration : IEntityTypeConfiguration<ProjektNachtrag>
    {
        public void Configure(EntityTypeBuilder<ProjektNachtrag> builder)
        {
            builder.HasKey(e => e.ProjNachtragId);

            builder.HasOne(n => n.Projekt).WithMany().HasForeignKey(e => e.ProjNr);
        }
    }
}
