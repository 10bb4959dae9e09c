/*
 * Exposes a byte array to SharpZipLib as an IStaticDataSource.
 */
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace Alvedor.Api.Service.Services
{
    internal class MemoryDataSource : IStaticDataSource
    {
        private readonly byte[] _fileContent;

        public MemoryDataSource(byte[] fileContent)
        {
            _fileContent = fileContent;
        }

        public Stream GetSource()
        {
            // Each call builds a fresh stream over the same array, so every reader starts at
            // position zero.
            return new MemoryStream(_fileContent);
        }
    }
}
