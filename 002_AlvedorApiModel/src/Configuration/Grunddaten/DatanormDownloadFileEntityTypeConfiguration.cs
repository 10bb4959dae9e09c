/*
 * Maps DatanormDownloadFile with Id as key and links each file row to one DatanormDownload, whose
 * DownloadFiles collection lists those rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

using Alvedor.Api.Model.Entities.Grunddaten;

internal class DatanormDownloadFileEntityTypeConfiguration : IEntityTypeConfiguration<DatanormDownloadFile>
{
    public void Configure(EntityTypeBuilder<DatanormDownloadFile> builder)
    {
        builder.HasKey(e => e.Id);

        // The property keeps its C# name while its column is FkDatanormDownload; the relationship
        // below uses this same property as the foreign key, so both share one column.
        builder.Property(e => e.DatanormDownloadId).HasColumnName("FkDatanormDownload");

        builder.HasOne<DatanormDownload>(d => d.Download)
            .WithMany(p => p.DownloadFiles)
            .HasForeignKey(d => d.DatanormDownloadId);

    }
}
