/*
 * Maps WflowArtUsers for Entity Framework Core: each row has its own ArtUserId key and belongs to
 * one Art through ArtId, appearing in that Art's Users collection.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowArtUsersEntityTypeConfiguration : IEntityTypeConfiguration<WflowArtUsers>
{
    public void Configure(EntityTypeBuilder<WflowArtUsers> builder)
    {
        builder.HasKey( e => e.ArtUserId );

        builder.HasOne(d => d.Art)
        .WithMany(p => p.Users)
        .HasForeignKey(d => d.ArtId);
    }
}
