/*
 * Extends an archive folder with its file entries and a flag for directory permission.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Archiv
{
    public class DtoArchivOrdnerDateien : DtoArchivOrdner
    {
        public DtoArchivOrdnerDateien()
        {
            Dateien = new List<DtoArchivEintrag>();
        }

        public IList<DtoArchivEintrag> Dateien { get; set; }

        /// <summary>
        /// Reads Dateien.Count on each access, so setting Dateien to null makes this getter throw.
        /// </summary>
        public int AnzahlEintraege => Dateien.Count;

        public bool VerzeichnisRecht { get; set; }
    }
}
