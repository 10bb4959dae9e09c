/*
 * Sets Id as the primary key of SmsBuch for Entity Framework Core, with no column names or
 * relationships configured.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class SmsBuchEntityTypeConfiguration : IEntityTypeConfiguration<SmsBuch>
{
    public void Configure(EntityTypeBuilder<SmsBuch> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
