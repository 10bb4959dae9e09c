/*
 * Maps the AdrAdressen address entity, keyed by AdrNrGes, to its lookup and related tables. Most
 * foreign-key properties end in "Id" but are stored in columns without that suffix, so each
 * HasColumnName must stay paired with the HasOne that uses the same property. Most references use
 * WithMany() without an inverse collection; only Ort and Selekt2 expose the addresses that point
 * to them.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Adressen;

internal class AdrAdressenEntityTypeConfiguration : IEntityTypeConfiguration<AdrAdressen>
{
    public void Configure(EntityTypeBuilder<AdrAdressen> builder)
    {
        builder.HasKey(e => e.AdrNrGes);
        // Overrides the store type name of DebitKreditNr with the literal "long" instead of the
        // provider's default for the property type.
        builder.Property(e => e.DebitKreditNr).HasColumnType("long");
        builder.Property(d => d.AnredeId).HasColumnName("Anrede");
        builder.HasOne(d => d.Anrede).WithMany().HasForeignKey(p => p.AnredeId);
        builder.Property(d => d.BriefanredeId).HasColumnName("Briefanrede");
        builder.HasOne(d => d.Briefanrede).WithMany().HasForeignKey(p => p.BriefanredeId);
        builder.Property(d => d.OrtId).HasColumnName("Ort");
        // Unlike the other lookups, the place entity keeps an Adressen collection, so loading a
        // place can reach its addresses.
        builder.HasOne(d => d.Ort).WithMany(a => a.Adressen).HasForeignKey(p => p.OrtId);
        builder.Property(d => d.OrtPstfId).HasColumnName("OrtPstf");
        builder.HasOne(d => d.OrtPstf).WithMany().HasForeignKey(p => p.OrtPstfId);
        builder.Property(d => d.Kontakt1Id).HasColumnName("Kontakt1");
        builder.HasOne(d => d.Kontakt1).WithMany().HasForeignKey(k => k.Kontakt1Id);
        builder.Property(d => d.Kontakt2Id).HasColumnName("Kontakt2");
        builder.HasOne(d => d.Kontakt2).WithMany().HasForeignKey(k => k.Kontakt2Id);
        builder.Property(d => d.Kontakt3Id).HasColumnName("Kontakt3");
        builder.HasOne(d => d.Kontakt3).WithMany().HasForeignKey(k => k.Kontakt3Id);
        builder.Property(d => d.Selekt1Id).HasColumnName("Selekt1");
        builder.HasOne(d => d.Selekt1).WithMany().HasForeignKey(p => p.Selekt1Id);
        builder.Property(d => d.Selekt2Id).HasColumnName("Selekt2");
        // Selekt2 is the only selection with an inverse collection; Selekt1 above has none.
        builder.HasOne(d => d.Selekt2).WithMany(a => a.Adressen).HasForeignKey(p => p.Selekt2Id);
        // AbteilungsNr gets no HasColumnName, so its column keeps the property's own name.
        builder.HasOne(a => a.Abteilung).WithMany().HasForeignKey(a => a.AbteilungsNr);
        builder.Property(d => d.BankId).HasColumnName("Bank");
        builder.HasOne(d => d.Bank).WithMany().HasForeignKey(a => a.BankId);
        builder.Property(d => d.Kostenstelle).HasColumnName("KST");
        builder.Property(d => d.Rechnungsmailadresse).HasColumnName("RechnungsMail");
        // Contacts point back by AdrNrGes; AdrKontakteEntityTypeConfiguration maps the same key
        // from the contact side with its Adresse navigation.
        builder.HasMany(d => d.Kontakte).WithOne().HasForeignKey(k => k.AdrNrGes);
    }
}
