/*
 * Declares IdVz as the primary key of RaumbuchVerzeichnisStruktur, the same key name that
 * KategorienVerzeichnisStrukturTextbausteine uses, and configures nothing else.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class RaumbuchVerzeichnisStrukturEntityTypeConfiguration : IEntityTypeConfiguration<RaumbuchVerzeichnisStruktur>
{
    public void Configure(EntityTypeBuilder<RaumbuchVerzeichnisStruktur> builder)
    {
        builder.HasKey(e => e.IdVz);
    }
}
