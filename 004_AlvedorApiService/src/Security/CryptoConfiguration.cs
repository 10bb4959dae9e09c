using Alvedor.Api.Service.Security.Contracts;

namespace Alvedor.Api.Service.Security;

/// <summary>
/// Parameter der Passwortverschlüsselung (Bytes bzw. Anzahl).
/// </summary>
internal class CryptoConfiguration : ICryptoConfiguration
{
    /// <summary>
    /// Lengths are in bytes: 16 bytes is 128 bits, 32 bytes is 256 bits.
    /// </summary>
    public int SaltLength => 16;
    public int HashLength => 32;
    public int Iterations => 10000;
}
