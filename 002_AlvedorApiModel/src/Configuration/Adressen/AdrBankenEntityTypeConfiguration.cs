/*
 * Sets BankId as the primary key of AdrBanken, which addresses reference through their "Bank"
 * column.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrBankenEntityTypeConfiguration : IEntityTypeConfiguration<AdrBanken>
{
    public void Configure(EntityTypeBuilder<AdrBanken> builder)
    {
        builder.HasKey(e => e.BankId);
    }
}
