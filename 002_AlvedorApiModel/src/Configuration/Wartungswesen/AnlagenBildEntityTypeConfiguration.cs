/*
 * Shared picture mapping: each AnlagenBild subtype is keyed on Id and stores KeyAnlage in column
 * fkAnlage. Subclasses add the table and the relation.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class AnlagenBildEntityTypeConfiguration<T> where T : AnlagenBild
{
    public virtual void Configure(EntityTypeBuilder<T> builder)
    {
        builder.HasKey(e => e.Id);
        builder.Property(e => e.KeyAnlage).HasColumnName("fkAnlage");
    }
}
