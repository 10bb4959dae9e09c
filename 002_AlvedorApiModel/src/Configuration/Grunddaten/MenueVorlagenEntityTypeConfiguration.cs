/*
 * Gives MenueVorlagen the primary key Id, while its Laschen collection is configured from the
 * MenueLaschen side.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class MenueVorlagenEntityTypeConfiguration : IEntityTypeConfiguration<MenueVorlagen>
{
    public void Configure(EntityTypeBuilder<MenueVorlagen> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
