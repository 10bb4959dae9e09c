/*
 * Maps BuchungsAutomatXml with Id as primary key onto columns that carry a BA prefix, so none of
 * the mapped property names match their column names.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Hauptlager;

using Alvedor.Api.Model.Entities.Hauptlager;

internal class BuchungsAutomatXmlEntityTypeConfiguration : IEntityTypeConfiguration<BuchungsAutomatXml>
{
    public void Configure(EntityTypeBuilder<BuchungsAutomatXml> builder)
    {
        builder.HasKey(e => e.Id);

        // ntext is a SQL Server large-text type, so the Xml string is not held to a fixed length;
        // changing the type here also changes the expected schema.
        builder.Property(e => e.Xml).HasColumnName("BAXML").HasColumnType("ntext");
        builder.Property(e => e.ErstelltAm).HasColumnName("BAErstelltAm");
        builder.Property(e => e.ErstelltDurch).HasColumnName("BAErstelltVon");
        builder.Property(e => e.Herkunft).HasColumnName("BAHerkunft");
        builder.Property(e => e.VerarbeitungStatus).HasColumnName("BAVerarbeitungsStatus");
        // Mandant is stored in BAfirmenKuerzel; each column string must match the database
        // exactly, or queries on these properties fail at run time.
        builder.Property(e => e.Mandant).HasColumnName("BAfirmenKuerzel");
    }
}
