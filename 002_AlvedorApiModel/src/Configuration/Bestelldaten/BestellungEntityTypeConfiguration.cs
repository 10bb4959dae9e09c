/*
 * Maps the Bestellung entity for EF Core: its BestellNr key, a renamed foreign-key column, four
 * lookup relations, the one-to-many link to its positions and a single-table hierarchy. The
 * project, Regie and maintenance order types share this table, and EF Core picks the CLR type of
 * each row from its BestellArt value.
 */
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Values.Bestelldaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Bestelldaten;

/// <summary>
/// Tabelle Bestelldaten.Bestellung
/// </summary>
internal class BestellungEntityTypeConfiguration : IEntityTypeConfiguration<Entities.Bestelldaten.Bestellung>
{
    public void Configure(EntityTypeBuilder<Entities.Bestelldaten.Bestellung> builder)
    {
        // --> PRIMARY_KEY
        builder.HasKey(e => e.BestellNr);
        
        // --> Navigation-Property --> FK
        builder.Property(e => e.BedarfsmeldungId).HasColumnName("FkIdBedarfsmeldung");

        // ----------------------------------------
        // --> FOREIGN_KEY 
        // ----------------------------------------

        builder.HasOne(e => e.BestellAdresse).WithMany().HasForeignKey(p => p.BestellAdr);
        builder.HasOne(e => e.LieferAdresse).WithMany().HasForeignKey(p => p.LieferAdr);
        builder.HasOne(e => e.KommissionsAdresse).WithMany().HasForeignKey(p => p.KomAdr);
        builder.HasOne(e => e.Abteilung).WithMany().HasForeignKey(p => p.AbteilungsNr);
        
        // --> relationale Eigenschaften
        builder.HasMany(e => e.Positionen)
            .WithOne(p => p.Bestellung)
            .HasForeignKey(e => e.BestellNr);
        
        // BestellArt decides the loaded type: a row with BestellArt.Regie becomes a
        // BestellungRegie, and a row with Sonstiges becomes a plain Bestellung. When saving, EF
        // Core writes the value that matches the entity's runtime type.
        builder
            .HasDiscriminator(a => a.BestellArt)
            .HasValue<BestellungProjekt>(BestellArt.Projekt)
            .HasValue<BestellungRegie>(BestellArt.Regie)
            .HasValue<BestellungWartungAuftragV2>(BestellArt.Wartungsauftrag)
            .HasValue<Entities.Bestelldaten.Bestellung>(BestellArt.Sonstiges);
    }
}
