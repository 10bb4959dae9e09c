/*
 * Maps Angebot with key AngebotsNr. AngArt passes through HauptvorgangArtConverter, and AngStatus
 * is stored as nvarchar. The entity links to an address via AngAdresse and to a department via
 * AbtNr.
 */
using Alvedor.Api.Model.Converters;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Values.Montageauftrag;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Journal
{
    internal class AngebotEntityTypeConfiguration : IEntityTypeConfiguration<Angebot>
    {
        public void Configure(EntityTypeBuilder<Angebot> builder)
        {
            builder.HasKey(e => e.AngebotsNr);

            // AbtNr is stored in the column Abteilung and also serves as the foreign key of the
            // Abteilung navigation below.
            builder.Property(e => e.AbtNr)
              .HasColumnName("Abteilung");

            builder.Property(e => e.AngArt).HasConversion(new HauptvorgangArtConverter());

            builder.Property(e => e.AngStatus)
                .HasColumnType("nvarchar");

            // WithMany() without a lambda gives the address no collection of offers.
            builder.HasOne(e => e.Adresse)
                .WithMany()
                .HasForeignKey(p => p.AngAdresse);

            /* ANGEBOT TO ERLGRP */
            builder.HasOne(e => e.Abteilung)
                .WithMany()
                .HasForeignKey(p => p.AbtNr);
        }
    }
}
