/*
 * Makes Id the primary key of DatanormDownload; its DownloadFiles collection is filled through the
 * relationship set up in the DatanormDownloadFile mapping.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Grunddaten;

using Alvedor.Api.Model.Entities.Grunddaten;

internal class DatanormDownloadEntityTypeConfiguration : IEntityTypeConfiguration<DatanormDownload>
{
    public void Configure(EntityTypeBuilder<DatanormDownload> builder)
    {
        builder.HasKey(e => e.Id);
    }
}
