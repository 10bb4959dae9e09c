using Alvedor.Api.Service.Services.Archiv.Contracts;
using Microsoft.Extensions.Configuration;

namespace Alvedor.Api.Service.Services.Archiv;

/// <summary>
/// Feste Werte des Archivs. Das Kennwort der gezippten Archivdateien ist die Einstellung <c>Archiv:ZipPassword</c> (leer: Zip ohne Kennwort).
/// </summary>
internal class ArchivConstants : IArchivConstants
{
    public ArchivConstants(IConfiguration configuration)
    {
        // A missing setting gives an empty string, never null.
        ZipPassword = configuration["Archiv:ZipPassword"] ?? string.Empty;
    }

    public string ZipPassword { get; }
}
