/*
 * Maps WflowAutoAktivitaetenWorkflow for Entity Framework Core as a link between a parent and a
 * child record, keyed by WorkFlowKey.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowAutoAktivitaetenWorkflowEntityTypeConfiguration : IEntityTypeConfiguration<WflowAutoAktivitaetenWorkflow>
{
    public void Configure(EntityTypeBuilder<WflowAutoAktivitaetenWorkflow> builder)
    {
        builder.HasKey( e => e.WorkFlowKey );

        builder.HasOne(d => d.AutoAktivitaetenChild)
        .WithMany(p => p.AutoAktivitaetenWorkflowAutoAktivitaetenChild)
        .HasForeignKey(d => d.AutoAktivitaetenIdChild);

        // This second relationship has its own foreign key and its own inverse collection, which
        // keeps the parent links apart from the child links configured just above.
        builder.HasOne(d => d.AutoAktivitaetenParent)
        .WithMany(p => p.AutoAktivitaetenWorkflowAutoAktivitaetenParent)
        .HasForeignKey(d => d.AutoAktivitaetenIdParent);
    }
}
