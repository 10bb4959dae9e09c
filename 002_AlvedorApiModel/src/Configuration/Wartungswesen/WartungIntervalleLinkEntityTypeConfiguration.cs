/*
 * Maps WartungIntervalleLink to the table WartungsIntervalleLink with Id as key. Intervall loads
 * the WartungIntervalle row given by SecondaryIntervallId. PrimaryIntervallId has no relationship
 * configured here.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen
{
    internal class WartungIntervalleLinkEntityTypeConfiguration : IEntityTypeConfiguration<WartungIntervalleLink>
    {
        public void Configure(EntityTypeBuilder<WartungIntervalleLink> builder)
        {
            builder.HasKey(a => a.Id);
            builder.ToTable("WartungsIntervalleLink");
            builder.HasOne(e => e.Intervall)
                .WithMany()
                .HasForeignKey(d => d.SecondaryIntervallId);
        }
    }
}
