/*
 * Maps SerienNr with the property Is as primary key and stores SerienNummer and SerienNummerIdent
 * in columns named SerienNr and SerienNrIdent.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Hauptlager;

using Alvedor.Api.Model.Entities.Hauptlager;

internal class SerienNrEntityTypeConfiguration : IEntityTypeConfiguration<SerienNr>
{
    public void Configure(EntityTypeBuilder<SerienNr> builder)
    {
        builder.HasKey(e => e.Is);

        builder.Property(p => p.SerienNummer).HasColumnName("SerienNr");
        builder.Property(p => p.SerienNummerIdent).HasColumnName("SerienNrIdent");
    }
}
