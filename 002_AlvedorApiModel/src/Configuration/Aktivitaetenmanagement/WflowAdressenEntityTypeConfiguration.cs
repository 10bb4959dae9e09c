/*
 * Maps the link rows between an activity and an address in EF Core. Each row has its own key,
 * belongs to one activity's Adressen collection and points to one address record.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement
{
    /// <summary>
    /// Konfiguration der Entität Adressen.
    /// </summary>
    internal class WflowAdressenEntityTypeConfiguration : IEntityTypeConfiguration<WflowAdressen>
    {
        public void Configure(EntityTypeBuilder<WflowAdressen> builder)
        {
            builder.HasKey(e => e.AdressId);

            builder.HasOne(d => d.Aktivitaet)
                .WithMany(p => p.Adressen)
                .HasForeignKey(d => d.AktivitaetenId);

            // WithMany() has no inverse navigation, so an address does not list these links back.
            builder.HasOne<AdrAdressen>(d => d.Adresse)
                .WithMany()
                .HasForeignKey(d => d.AdrNrGes);


        }
    }
}
