/*
 * Sets AdressId as the primary key of ProjektAdressen; nothing else is configured, so other
 * properties follow conventions or entity attributes.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class ProjektAdressenEntityTypeConfiguration : IEntityTypeConfiguration<ProjektAdressen>
    {
        public void Configure(EntityTypeBuilder<ProjektAdressen> builder)
        {
            builder.HasKey(e => e.AdressId);
        }
    }
}
