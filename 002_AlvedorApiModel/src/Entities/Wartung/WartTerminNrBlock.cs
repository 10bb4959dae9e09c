/*
 * Plain data holder keyed by NrBlockKey that attaches an NrKz, an Nr and a nullable double Menge
 * to a TerminKey.
 */
namespace Alvedor.Api.Model.Entities.Wartung;

public partial class WartTerminNrBlock
{
    public string NrBlockKey { get; set; } = null!;

    public string? TerminKey { get; set; }

    public string? NrKz { get; set; }

    public string? Nr { get; set; }

    public double? Menge { get; set; }

    public byte[]? UpsizeTs { get; set; }

    public WartTerminNrBlock()
    {
    }

}
