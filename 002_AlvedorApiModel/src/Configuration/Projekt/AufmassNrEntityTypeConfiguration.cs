/*
 * Maps AufmassNr with key AufmassNrId and places each row under one AufmassKopf, whose AufmassNr
 * collection lists it. The foreign key property AufmassKopfId is stored in the column
 * FkAufmassKopfId.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Projekt
{
    internal class AufmassNrEntityTypeConfiguration : IEntityTypeConfiguration<AufmassNr>
    {
        public void Configure(EntityTypeBuilder<AufmassNr> builder)
        {
            builder.HasKey(e => e.AufmassNrId);
            builder.Property(e => e.AufmassKopfId).HasColumnName("FkAufmassKopfId");
            builder.HasOne(d => d.AufmassKopf)
                .WithMany(p => p.AufmassNr)
                .HasForeignKey(d => d.AufmassKopfId);
        }
    }
}
