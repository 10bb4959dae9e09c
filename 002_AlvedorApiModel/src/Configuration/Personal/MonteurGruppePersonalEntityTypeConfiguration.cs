/*
 * Keys MonteurGruppePersonal by Id and stores MonteurGruppeId in the FkMonteurGruppe column, the
 * foreign key the MonteurGruppe configuration uses for its members.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Alvedor.Api.Model.Entities.Personal;

namespace Alvedor.Api.Model.Configuration.Personal;

internal class MonteurGruppePersonalEntityTypeConfiguration : IEntityTypeConfiguration<MonteurGruppePersonal>
{
    public void Configure(EntityTypeBuilder<MonteurGruppePersonal> builder)
    {
        builder.HasKey(e => e.Id);
        builder.Property(e => e.MonteurGruppeId).HasColumnName("FkMonteurGruppe");
    }
}
