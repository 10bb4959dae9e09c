/*
 * Creates salts as text and converts such text back into bytes.
 */
namespace Alvedor.Api.Service.Security.Contracts
{
    public interface IPasswordSaltService
    {
        byte[] ConvertSaltFromText(string serializedSalt);
        string CreateSalt();
    }
}
