/*
 * Excludes PositionKennzeichen of MontJournPosPosition from the database mapping.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Montageauftragsjournal
{
    internal class MontJournPosPositionEntityTypeConfiguration : IEntityTypeConfiguration<MontJournPosPosition>
    {
        public void Configure(EntityTypeBuilder<MontJournPosPosition> builder)
        {
            // Without this line, EF would look for a matching column in the shared MontJournPos
            // table.
            builder.Ignore(e => e.PositionKennzeichen);
        }
    }
}
