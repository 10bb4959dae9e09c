/*
 * Maps DatanormDownloadFiles with key Id and ties each row to a parent through the
 * FkDatanormDownloadFile column.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

internal class DatanormDownloadFilesEntityTypeConfiguration : IEntityTypeConfiguration<DatanormDownloadFiles>
{
    public void Configure(EntityTypeBuilder<DatanormDownloadFiles> builder)
    {
        builder.HasKey(e => e.Id);

        builder.Property(e => e.DatanormDownloadFileId)
            .HasColumnName("FkDatanormDownloadFile");

        // The foreign key named here is the property renamed above, so the relationship uses the
        // FkDatanormDownloadFile column, and the parent's DownloadFiles collection lists every row
        // pointing at it.
        builder.HasOne(d => d.DownloadFile)
            .WithMany(p => p.DownloadFiles)
            .HasForeignKey(d => d.DatanormDownloadFileId);
    }
}
