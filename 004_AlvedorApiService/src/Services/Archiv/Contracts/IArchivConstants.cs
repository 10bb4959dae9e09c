/*
 * Contract that exposes the password string used for archive zip files.
 */
namespace Alvedor.Api.Service.Services.Archiv.Contracts
{
    internal interface IArchivConstants
    {
        string ZipPassword { get; }
    }
}
