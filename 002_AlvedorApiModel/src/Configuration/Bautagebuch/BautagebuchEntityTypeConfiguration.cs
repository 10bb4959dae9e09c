/*
 * Registers the construction-diary entity with Entity Framework Core and names Id as its primary
 * key. Nothing else about the entity is configured in this class.
 */
using Alvedor.Api.Model.Entities.Bautagebuch;
using Alvedor.Api.Model.Entities.Journal;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Bautagebuch
{
    internal class BautagebuchEntityTypeConfiguration : IEntityTypeConfiguration<Entities.Bautagebuch.Bautagebuch>
    {
        public void Configure(EntityTypeBuilder<Entities.Bautagebuch.Bautagebuch> builder)
        {
            builder.HasKey(e => e.Id);
        }
    }
}
