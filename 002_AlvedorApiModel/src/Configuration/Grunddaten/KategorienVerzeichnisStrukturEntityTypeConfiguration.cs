/*
 * Declares KategorieKeyGes as the primary key of KategorienVerzeichnisStruktur, so Entity
 * Framework Core identifies each row by that value rather than by an Id.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class KategorienVerzeichnisStrukturEntityTypeConfiguration : IEntityTypeConfiguration<KategorienVerzeichnisStruktur>
{
    public void Configure(EntityTypeBuilder<KategorienVerzeichnisStruktur> builder)
    {
        builder.HasKey(e => e.KategorieKeyGes);
    }
}
