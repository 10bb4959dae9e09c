/*
 * Declares Id as the primary key of BankVerbindungen and sets no table or column names, so EF Core
 * conventions decide them.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

using Alvedor.Api.Model.Entities.Grunddaten;

internal class BankVerbindungenEntityTypeConfiguration : IEntityTypeConfiguration<BankVerbindungen>
{
    public void Configure(EntityTypeBuilder<BankVerbindungen> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
