/*
 * Excludes TitelKennzeichen of MontJournPosTitel from the database mapping.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournPosTitelEntityTypeConfiguration : IEntityTypeConfiguration<MontJournPosTitel>
    {
        public void Configure(EntityTypeBuilder<MontJournPosTitel> builder)
        {
            // Without this line, EF would look for a matching column in the shared MontJournPos
            // table.
            builder.Ignore(e => e.TitelKennzeichen);
        }
    }
}
