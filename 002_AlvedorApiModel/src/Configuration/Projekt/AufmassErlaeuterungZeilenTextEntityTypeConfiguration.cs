/*
 * Maps AufmassErlaeuterungZeilenText with its own key and ties each row to one Projekt through
 * ProjNr. In the database that key is stored as ZuProjNr, and the Projekt reaches these rows
 * through AufmassErlaeuterungZeilentexte.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class AufmassErlaeuterungZeilenTextEntityTypeConfiguration : IEntityTypeConfiguration<AufmassErlaeuterungZeilenText>
    {
        public void Configure(EntityTypeBuilder<AufmassErlaeuterungZeilenText> builder)
        {
            builder.HasKey(e => e.AufmassErlaeuterungZeilenTextId);
            builder.Property(e => e.ProjNr).HasColumnName("ZuProjNr");
            builder.HasOne(d => d.Projekt)
                .WithMany(p => p.AufmassErlaeuterungZeilentexte)
                .HasForeignKey(d => d.ProjNr);
        }
    }
}
