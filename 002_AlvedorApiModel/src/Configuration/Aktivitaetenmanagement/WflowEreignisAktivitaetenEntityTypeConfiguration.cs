/*
 * Registers WflowEreignisAktivitaeten with Entity Framework Core using EreignisAktivitaetenId as
 * the primary key, while conventions decide the columns and any relationships.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowEreignisAktivitaetenEntityTypeConfiguration : IEntityTypeConfiguration<WflowEreignisAktivitaeten>
{
    public void Configure(EntityTypeBuilder<WflowEreignisAktivitaeten> builder)
    {
        builder.HasKey( e => e.EreignisAktivitaetenId );
    }
}
