/*
 * Maps HptlLagerorte to the table hptl_Lagerorte instead of a conventional name and makes Id its
 * primary key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Hauptlager;

using Alvedor.Api.Model.Entities.Hauptlager;

internal class HptlLagerorteEntityTypeConfiguration : IEntityTypeConfiguration<HptlLagerorte>
{
    public void Configure(EntityTypeBuilder<HptlLagerorte> builder)
    {
        builder.ToTable(("hptl_Lagerorte"));

        builder.HasKey(e => e.Id);
    }
}
