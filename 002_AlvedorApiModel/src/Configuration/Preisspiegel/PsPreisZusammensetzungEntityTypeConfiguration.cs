/*
 * Configures PsPreisZusammensetzung with Id as its key and ties each row to one price through
 * PreisId, so these rows appear in that price's Zusammensetzungen collection.
 */
using Alvedor.Api.Model.Entities.Preisspiegel;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Preisspiegel
{
    internal class PsPreisZusammensetzungEntityTypeConfiguration : IEntityTypeConfiguration<PsPreisZusammensetzung>
    {
        public void Configure(EntityTypeBuilder<PsPreisZusammensetzung> builder)
        {
            builder.HasKey(e => e.Id);

            builder.HasOne(d => d.Preis)
                .WithMany(p => p.Zusammensetzungen)
                .HasForeignKey(d => d.PreisId);
        }
    }
}
