/*
 * Sets Id as the primary key of EmailBuch for Entity Framework Core, with no renamed columns and
 * no declared relationships.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class EmailBuchEntityTypeConfiguration : IEntityTypeConfiguration<EmailBuch>
{
    public void Configure(EntityTypeBuilder<EmailBuch> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
