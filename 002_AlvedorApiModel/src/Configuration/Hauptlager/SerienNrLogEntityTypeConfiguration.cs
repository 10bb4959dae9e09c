/*
 * Maps SerienNrLog with Id as key and ties each log row to one SerienNr, which lists its rows
 * through SerienNrLogs.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Hauptlager;

using Alvedor.Api.Model.Entities.Hauptlager;

internal class SerienNrLogEntityTypeConfiguration : IEntityTypeConfiguration<SerienNrLog>
{
    public void Configure(EntityTypeBuilder<SerienNrLog> builder)
    {
        builder.HasKey(e => e.Id);

        // The foreign key property SerienNrId is stored in column FkSerienNrId and is the same
        // property the relationship below uses.
        builder.Property(e => e.SerienNrId).HasColumnName("FkSerienNrId");

        builder.HasOne<SerienNr>(d => d.SerienNummer)
            .WithMany(p => p.SerienNrLogs)
            .HasForeignKey(d => d.SerienNrId);

    }
}
