/*
 * Declares Id as the primary key of MenueProgrammeExt, with no renamed columns and no
 * relationships in this configuration.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class MenueProgrammeExtEntityTypeConfiguration : IEntityTypeConfiguration<MenueProgrammeExt>
{
    public void Configure(EntityTypeBuilder<MenueProgrammeExt> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
