/*
 * Maps WartungIntervalle to WartungsIntervalle and links each interval to an appointment, a device
 * group and a level, plus collections of block articles, devices, info texts and contract
 * positions. The mapped properties drop the Fk prefix that their columns carry.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Wartungswesen;

internal class WartungIntervalleEntityTypeConfiguration : IEntityTypeConfiguration<WartungIntervalle>
{
    public void Configure(EntityTypeBuilder<WartungIntervalle> builder)
    {
        builder.ToTable("WartungsIntervalle");
        builder.HasKey(a => a.Id);
        // The link from an interval to its Anlage through AnlagenNummer is declared on the
        // WartungAnlage side, not here.
        builder.Property(e => e.AnlagenNummer).HasColumnName("FkAnlagenNr");
        builder.Property(e => e.VertragsId).HasColumnName("FkVertragsId");
        builder.Property(e => e.EbeneId).HasColumnName("FkEbeneId");
        builder.Property(e => e.GruppeId).HasColumnName("FkGruppeId");
        // MontStrgTermine holds the foreign key value itself, not an entity; the Termin navigation
        // below is resolved through it.
        builder.Property(e => e.MontStrgTermine).HasColumnName("FkMontStrgTermine");
        builder.HasOne(d => d.Termin).WithMany().HasForeignKey(d => d.MontStrgTermine);
        builder.HasOne(e => e.Gruppe).WithMany().HasForeignKey(d => d.GruppeId);
        builder.HasOne(e => e.Ebene).WithMany().HasForeignKey(d => d.EbeneId);
        // Each of these four collections uses WithOne() with no lambda and IntervallId as its key,
        // so child rows store only the interval id and have no navigation back.
        builder.HasMany(d => d.Blockartikel).WithOne().HasForeignKey(d => d.IntervallId);
        builder.HasMany(d => d.IntervalleGeraete).WithOne().HasForeignKey(d => d.IntervallId);
        builder.HasMany(d => d.IntervalleInfotexte).WithOne().HasForeignKey(d => d.IntervallId);
        builder.HasMany(d => d.IntervalleVertragsPostionen).WithOne().HasForeignKey(e => e.IntervallId);
    }
}
