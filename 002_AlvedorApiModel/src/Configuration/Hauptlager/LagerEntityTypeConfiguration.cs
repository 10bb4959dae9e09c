/*
 * Declares LagerId as the primary key of the Lager entity for Entity Framework Core. Columns,
 * table and relationships are not configured in this class.
 */
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Hauptlager;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Hauptlager
{
    internal class LagerEntityTypeConfiguration : IEntityTypeConfiguration<Lager>
    {
        public void Configure(EntityTypeBuilder<Lager> builder)
        {
            builder.HasKey(e=>e.LagerId);
        }
    }
}
