/*
 * Registers WflowSelekts with key SelektId, while its collection of automatic activities is wired
 * from the WflowAutoAktivitaeten side through SelektId.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowSelektsEntityTypeConfiguration : IEntityTypeConfiguration<WflowSelekts>
{
    public void Configure(EntityTypeBuilder<WflowSelekts> builder)
    {
        builder.HasKey( e => e.SelektId );
    }
}
