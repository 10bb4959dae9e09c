/*
 * Links each ArbeitszeitRegie row to its Regie record, with ProjektNr as the foreign key.
 * WithMany() without an argument gives Regie no collection of working times.
 */
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Regie;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Personal
{
    internal class ArbeitszeitRegieEntityTypeConfiguration : IEntityTypeConfiguration<ArbeitszeitRegie>
    {
        public void Configure(EntityTypeBuilder<ArbeitszeitRegie> builder)
        {
            builder.HasOne(d => d.Regie)
                .WithMany()
                .HasForeignKey(d => d.ProjektNr);
        }
    }
}
