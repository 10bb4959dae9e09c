/*
 * Extends the shared Anlage mapping with the roles a physical Anlage carries. The Anlage itself,
 * Hausmeister, Hausverwalter, Mieter, Paechter and Leistungsempfaenger each get an address foreign
 * key and a contact foreign key. It also adds an AntrittPrioritaet lookup.
 * GruppenanlageEntityTypeConfiguration inherits from this class, while
 * RahmenanlageEntityTypeConfiguration uses only the plain base class and so gets none of these
 * roles.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class PhysicalAnlageBaseEntityTypeConfiguration<T> : AnlagenBaseEntityTypeConfiguration<T> where T : PhysicalAnlageBase
{
    public override void Configure(EntityTypeBuilder<T> builder)
    {
        // Runs the shared key, owner and billing mappings before the role-specific ones below.
        base.Configure(builder);

        // Contact ids are mapped to Fk-prefixed columns, so AnsprechpartnerIdMieter is stored in
        // FkAnsprechpartnerIdMieter. The HasOne calls further down use these same properties as
        // foreign keys.
        builder.Property(e => e.AnsprechpartnerIdAnlage).HasColumnName("FkAnsprechpartnerIdAnlage");
        builder.Property(e => e.AnsprechpartnerIdHausmeister).HasColumnName("FkAnsprechpartnerIdHausmeister");
        builder.Property(e => e.AnsprechpartnerIdHausverwalter).HasColumnName("FkAnsprechpartnerIdHausverwalter");
        builder.Property(e => e.AnsprechpartnerIdMieter).HasColumnName("FkAnsprechpartnerIdMieter");
        builder.Property(e => e.AnsprechpartnerIdPaechter).HasColumnName("FkAnsprechpartnerIdPaechter");
        builder.Property(e => e.AnsprechpartnerIdLeistungsempfaenger).HasColumnName("FkAnsprechpartnerIdLeistungsempfaenger");
        // Each role follows the same pattern. The Kuerzel property is mapped to the column without
        // that suffix, then HasOne with an empty WithMany ties it to the address entity without
        // any inverse navigation.
        builder.Property(e => e.AdresseAnlageKuerzel).HasColumnName("AdresseAnlage");
        builder.HasOne(e => e.AdresseAnlage).WithMany().HasForeignKey(a => a.AdresseAnlageKuerzel);
        builder.HasOne(e => e.AnsprechpartnerAnlage).WithMany().HasForeignKey(e => e.AnsprechpartnerIdAnlage);
        builder.Property(e => e.AdresseHausmeisterKuerzel).HasColumnName("AdresseHausmeister");
        builder.HasOne(e => e.AdresseHausmeister).WithMany().HasForeignKey(e => e.AdresseHausmeisterKuerzel);
        builder.HasOne(e => e.AnsprechpartnerHausmeister).WithMany().HasForeignKey(e => e.AnsprechpartnerIdHausmeister);
        builder.Property(e => e.AdresseHausverwalterKuerzel).HasColumnName("AdresseHausverwalter");
        builder.HasOne(e => e.AdresseHausverwalter).WithMany().HasForeignKey(e => e.AdresseHausverwalterKuerzel);
        builder.HasOne(e => e.AnsprechpartnerHausverwalter).WithMany().HasForeignKey(e => e.AnsprechpartnerIdHausverwalter);
        builder.Property(e => e.AdresseMieterKuerzel).HasColumnName("AdresseMieter");
        builder.HasOne(e => e.AdresseMieter).WithMany().HasForeignKey(a => a.AdresseMieterKuerzel);
        builder.HasOne(e => e.AnsprechpartnerMieter).WithMany().HasForeignKey(e => e.AnsprechpartnerIdMieter);
        builder.Property(e => e.AdressePaechterKuerzel).HasColumnName("AdressePaechter");
        builder.HasOne(e => e.AdressePaechter).WithMany().HasForeignKey(e => e.AdressePaechterKuerzel);
        builder.HasOne(e => e.AnsprechpartnerPaechter).WithMany().HasForeignKey(e => e.AnsprechpartnerIdPaechter);
        builder.Property(e => e.AdresseLeistungsempfaengerKuerzel).HasColumnName("AdresseLeistungsempfaenger");
        builder.HasOne(e => e.AdresseLeistungsempfaenger).WithMany().HasForeignKey(e => e.AdresseLeistungsempfaengerKuerzel);
        builder.HasOne(e => e.AnsprechpartnerLeistungsempfaenger).WithMany().HasForeignKey(e => e.AnsprechpartnerIdLeistungsempfaenger);
        // The column name FkAntrittsprioritaetKennziffer differs in wording from the property
        // AntrittPrioritaetId, so this string must match the table column exactly.
        builder.Property(e => e.AntrittPrioritaetId).HasColumnName("FkAntrittsprioritaetKennziffer");
        builder.HasOne(e => e.AntrittPrioritaet).WithMany().HasForeignKey(e => e.AntrittPrioritaetId);

    }
}
