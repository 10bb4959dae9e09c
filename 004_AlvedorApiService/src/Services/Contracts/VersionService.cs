/*
 * Exposes the server version and compares client versions against the local version and the local
 * major version.
 */
using Alvedor.Api.Service.Dto.Core;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IVersionService
    {
        DtoVersion ServerVersion { get; }
        bool IsSmallerThanLocalVerion(Version version);
        bool IsCompatibleWithLocalMajorVersion(int majorVersion);
    }
}
