/*
 * Tells EF Core that AdrAdressVerteiler rows are identified by AdressVerteilerKey; Configure runs
 * when this configuration is applied to the model builder.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrAdressVerteilerEntityTypeConfiguration : IEntityTypeConfiguration<AdrAdressVerteiler>
{
    public void Configure(EntityTypeBuilder<AdrAdressVerteiler> builder)
    {
        builder.HasKey(e => e.AdressVerteilerKey);
    }
}
