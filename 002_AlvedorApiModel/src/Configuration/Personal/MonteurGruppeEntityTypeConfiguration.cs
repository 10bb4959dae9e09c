/*
 * Keys MonteurGruppe by Id and makes it the principal of a one-to-many link to
 * MonteurGruppePersonal, whose MonteurGruppeId holds the group's Id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Alvedor.Api.Model.Entities.Personal;

namespace Alvedor.Api.Model.Configuration.Personal;

internal class MonteurGruppeEntityTypeConfiguration : IEntityTypeConfiguration<MonteurGruppe>
{
    public void Configure(EntityTypeBuilder<MonteurGruppe> builder)
    {
        builder.HasKey(e => e.Id);
        builder.HasMany(d => d.MonteurGruppePersonal).WithOne(p => p.MonteurGruppe).HasForeignKey(d => d.MonteurGruppeId);
    }
}
