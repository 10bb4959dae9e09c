/*
 * Makes BestandsId the primary key of LagerBestand; with no further mapping here, every column
 * name follows its property name.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Hauptlager;

using Alvedor.Api.Model.Entities.Hauptlager;

internal class LagerBestandEntityTypeConfiguration : IEntityTypeConfiguration<LagerBestand>
{
    public void Configure(EntityTypeBuilder<LagerBestand> builder)
    {
        builder.HasKey(e => e.BestandsId);
    }
}
