/*
 * Sets Id as the primary key of OrdnerBeschriftung, and every other property maps to a column of
 * the same name by convention.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class OrdnerBeschriftungEntityTypeConfiguration : IEntityTypeConfiguration<OrdnerBeschriftung>
{
    public void Configure(EntityTypeBuilder<OrdnerBeschriftung> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
