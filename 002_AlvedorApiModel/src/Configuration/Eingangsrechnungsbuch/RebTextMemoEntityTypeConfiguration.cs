/*
 * Maps text memos with TextMemoId as key in PkTextMemo.
 */
using Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Alvedor.Api.Model.Configuration.Eingangsrechnungsbuch;

/// <summary>
/// Tabelle Eingangsrechnungsbuch.TextMemo
/// </summary>
internal class RebTextMemoEntityTypeConfiguration : IEntityTypeConfiguration<RebTextMemo>
{
    public void Configure(EntityTypeBuilder<RebTextMemo> builder)
    {
        // --> PRIMARY_KEY
        builder.HasKey(e => e.TextMemoId);
        builder.Property(e => e.TextMemoId).HasColumnName("PkTextMemo");

        // BemerkungId is stored in FkBemerkung as a plain value, because this configuration
        // declares no navigation for it.
        builder.Property(e => e.BemerkungId).HasColumnName("FkBemerkung");
    }
}
