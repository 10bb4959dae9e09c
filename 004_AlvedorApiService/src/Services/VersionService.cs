using System.Reflection;
using Alvedor.Api.Service.Dto.Core;
using Alvedor.Api.Service.Services.Contracts;

namespace Alvedor.Api.Service.Services;

/// <summary>
/// Die Version dieses Api-Dienstes (Assembly-Version) und der Vergleich mit Client-Versionen.
/// </summary>
internal class VersionService : IVersionService
{
    /// <summary>
    /// Falls back to 0.0.0 when the assembly carries no version.
    /// </summary>
    private static readonly Version LocalVersion = typeof(VersionService).Assembly.GetName().Version ?? new Version(0, 0, 0);

    /// <summary>
    /// Build is clamped because a two-part version reports Build as -1; e.g. 5.2 becomes 5.2.0.
    /// </summary>
    public DtoVersion ServerVersion { get; } = new(LocalVersion.Major, LocalVersion.Minor, Math.Max(LocalVersion.Build, 0));

    /// <summary>Ist die Version (Major.Minor.Build) kleiner als die dieses Dienstes?</summary>
    public bool IsSmallerThanLocalVerion(Version version)
        => new Version(version.Major, version.Minor, Math.Max(version.Build, 0)) < new Version(ServerVersion.Major, ServerVersion.Minor, ServerVersion.Build);

    /// <summary>
    /// Only Major is compared; Minor and Build are ignored.
    /// </summary>
    public bool IsCompatibleWithLocalMajorVersion(int majorVersion) => majorVersion == ServerVersion.Major;
}
