/*
 * Maps archive search fields to German display labels and to lowercase names derived from the enum
 * member names, matching the pattern of the other field mappers.
 */
using System;
using System.Collections.Generic;
using Alvedor.ElasticSearch.Library.Model.Enums;

namespace Alvedor.ElasticSearch.Library.Mapper;

public class FieldMapperArchiv : FieldMapper<ArchivFelder>
{
    /// <summary>
    /// Rebuilt on every access, so edits to the returned map do not stick. Ids, the three main
    /// addresses, the main process number, two main reference numbers, five user fields, subject,
    /// remark and document type each get a label.
    /// </summary>
    public override IDictionary<ArchivFelder, string> FelderLookup => new Dictionary<ArchivFelder, string>()
    {
        { ArchivFelder.Alle, AlleText},
        { ArchivFelder.ArchivFileId, "File-Id" },
        { ArchivFelder.ArchivHeaderId, "Header-Id" },
        { ArchivFelder.ArchivFilesRevisionId, "File-Revision-Id" },
        { ArchivFelder.HAdrNrGes1, "Hauptadresse 1" },
        { ArchivFelder.HAdrNrGes2, "Hauptadresse 2" },
        { ArchivFelder.HAdrNrGes3, "Hauptadresse 3" },
        { ArchivFelder.HVorgangsNr, "Hauptvorgangsnummer" },
        { ArchivFelder.HBezugsNr1, "HauptbezugsNr 1" },
        { ArchivFelder.HBezugsNr2, "HauptbezugsNr 2" },
        { ArchivFelder.Benutzerfeld1, "Benutzerfeld 1" },
        { ArchivFelder.Benutzerfeld2, "Benutzerfeld 2" },
        { ArchivFelder.Benutzerfeld3, "Benutzerfeld 3" },
        { ArchivFelder.Benutzerfeld4, "Benutzerfeld 4" },
        { ArchivFelder.Benutzerfeld5, "Benutzerfeld 5" },
        { ArchivFelder.Betreff, "Betreff" },
        { ArchivFelder.Bemerkung, "Bemerkung"},
        { ArchivFelder.DokumentTyp, "Dokument-Typ" },
    };

    /// <summary>
    /// Lowercases with the current culture, e.g. HAdrNrGes1 gives "hadrnrges1" and
    /// ArchivFilesRevisionId gives "archivfilesrevisionid".
    /// </summary>
    public override string Name(ArchivFelder feld) => feld.ToString().ToLower();
}
