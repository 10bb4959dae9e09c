/*
 * Sets OrtId as the primary key of AdrOrte, the place entity addresses reference through "Ort" and
 * "OrtPstf".
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrOrteEntityTypeConfiguration : IEntityTypeConfiguration<AdrOrte>
{
    public void Configure(EntityTypeBuilder<AdrOrte> builder)
    {
        builder.HasKey(e => e.OrtId);
    }
}
