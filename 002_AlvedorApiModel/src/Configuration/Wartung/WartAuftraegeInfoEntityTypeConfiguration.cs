/*
 * Maps WartAuftraegeInfo with InfoId as its primary key; all other properties follow EF Core's
 * default conventions.
 */
using Alvedor.Api.Model.Entities.Wartung;          
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartung;

internal class WartAuftraegeInfoEntityTypeConfiguration : IEntityTypeConfiguration<WartAuftraegeInfo>
{
    public void Configure(EntityTypeBuilder<WartAuftraegeInfo> builder)
    {
        builder.HasKey(e => e.InfoId);
    }
}
