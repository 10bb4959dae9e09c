/*
 * Maps MontStrgEinstellungen for Entity Framework Core; only the key is set, so the table and
 * column names come from the model's conventions.
 */
namespace Alvedor.Api.Model.Configuration.Termindaten
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Alvedor.Api.Model.Entities.Termindaten;

    internal class MontStrgEinstellungenEntityTypeConfiguration : IEntityTypeConfiguration<MontStrgEinstellungen>
    {
        public void Configure(EntityTypeBuilder<MontStrgEinstellungen> builder)
        {
            // ArtId is the sole key, so each ArtId value can appear in only one row.
            builder.HasKey(e => e.ArtId);
        }
    }
}
