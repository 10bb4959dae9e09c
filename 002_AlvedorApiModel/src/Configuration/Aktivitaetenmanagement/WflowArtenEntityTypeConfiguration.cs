/*
 * Maps WflowArten for Entity Framework Core: ArtId is the key, each Art owns a collection of
 * automatic activities, and ten user-field format properties are stored through a value converter
 * instead of as plain columns.
 */
using Alvedor.Api.Model.Converters;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values.Aktivitaet;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Aktivitaetenmanagement;

internal class WflowArtenEntityTypeConfiguration : IEntityTypeConfiguration<WflowArten>
{
    public void Configure(EntityTypeBuilder<WflowArten> builder)
    {
        builder.HasKey( e => e.ArtId );

        // WithOne() takes no argument, so the child gets no navigation back through this
        // relationship and the link rests only on ZuArtId. WflowAutoAktivitaeten also has its own
        // Art navigation through ArtId, which is a separate relationship.
        builder.HasMany(e => e.AutoAktivitaeten)
        .WithOne()
        .HasForeignKey(d => d.ZuArtId);

        //entities with custom types
        builder.Property(e => e.BenutzerFeld1Format).HasConversion(new BenutzerFeldValueConverter());
        // Each field gets its own converter instance, so a new format field needs its own line
        // here.
        builder.Property(e => e.BenutzerFeld2Format).HasConversion(new BenutzerFeldValueConverter());
        builder.Property(e => e.BenutzerFeld3Format).HasConversion(new BenutzerFeldValueConverter());
        builder.Property(e => e.BenutzerFeld4Format).HasConversion(new BenutzerFeldValueConverter());
        builder.Property(e => e.BenutzerFeld5Format).HasConversion(new BenutzerFeldValueConverter());
        builder.Property(e => e.BenutzerFeld6Format).HasConversion(new BenutzerFeldValueConverter());
        builder.Property(e => e.BenutzerFeld7Format).HasConversion(new BenutzerFeldValueConverter());
        builder.Property(e => e.BenutzerFeld8Format).HasConversion(new BenutzerFeldValueConverter());
        builder.Property(e => e.BenutzerFeld9Format).HasConversion(new BenutzerFeldValueConverter());
        builder.Property(e => e.BenutzerFeld10Format).HasConversion(new BenutzerFeldValueConverter());
    }
}
