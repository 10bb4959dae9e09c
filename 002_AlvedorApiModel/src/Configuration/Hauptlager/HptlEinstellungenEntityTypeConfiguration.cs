/*
 * Maps HptlEinstellungen to the table hptl_Einstellungen and uses Schluessel as primary key, so
 * each Schluessel value can appear only once.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Hauptlager;

using Alvedor.Api.Model.Entities.Hauptlager;

internal class HptlEinstellungenEntityTypeConfiguration : IEntityTypeConfiguration<HptlEinstellungen>
{
    public void Configure(EntityTypeBuilder<HptlEinstellungen> builder)
    {
        builder.ToTable("hptl_Einstellungen");

        builder.HasKey(e => e.Schluessel);
    }
}
