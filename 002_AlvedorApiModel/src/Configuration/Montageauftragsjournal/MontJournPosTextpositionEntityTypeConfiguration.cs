/*
 * Excludes TextKennzeichen of MontJournPosTextposition from the database mapping.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournPosTextpositionEntityTypeConfiguration : IEntityTypeConfiguration<MontJournPosTextposition>
    {
        public void Configure(EntityTypeBuilder<MontJournPosTextposition> builder)
        {
            // Without this line, EF would look for a matching column in the shared MontJournPos
            // table.
            builder.Ignore(e => e.TextKennzeichen);
        }
    }
}
