/*
 * Maps the construction-diary working-time entity for Entity Framework Core. Id is the key, and
 * IdBautagebuch is bound to the column ID_Bautagebuch. Every other property is left to
 * conventions.
 */
using Alvedor.Api.Model.Entities.Bautagebuch;
using Alvedor.Api.Model.Entities.Journal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Bautagebuch
{
    internal class BauTageBuchArbZeitenEntityTypeConfiguration : IEntityTypeConfiguration<BauTageBuchArbZeiten>
    {
        public void Configure(EntityTypeBuilder<BauTageBuchArbZeiten> builder)
        {
            builder.HasKey(e => e.Id);
            builder.Property(e =>e.IdBautagebuch).HasColumnName("ID_Bautagebuch");
        }
    }
}
