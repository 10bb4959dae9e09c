/*
 * Salt length, hash length and iteration count for salted hashing.
 */
namespace Alvedor.Api.Service.Security.Contracts
{
    public interface ICryptoConfiguration
    {
        int SaltLength { get; }
        int HashLength { get; }
        int Iterations { get; }
    }
}
