/*
 * Maps the Bedarfsmeldung entity for Entity Framework Core, giving it a single-column primary key.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class BedarfsmeldungEntityTypeConfiguration : IEntityTypeConfiguration<Bedarfsmeldung>
    {
        public void Configure(EntityTypeBuilder<Bedarfsmeldung> builder)
        {
            // IdBedarfsmeldung is the key that BedarfsmeldungPositionen rows reference through
            // their foreign key.
            builder.HasKey(e => e.IdBedarfsmeldung);
        }
    }
}
