/*
 * Bundles option lists, plain string lists, kind lists, a dictionary keyed by int and an
 * Einstellungen transfer wrapper into one object that callers fill property by property.
 */
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Regie;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoSetup
{
    /// <summary>
    /// Only Abteilungen, Brennstoffarten, Selekts, LogbuchArten and MessdatenArten start as empty
    /// sets. Einstellungen, Faelligkeiten, Monteure, IntervallSelekts, VertragSelekts, Status,
    /// AdresszuordnungArten and GeraeteMasken stay null until assigned, so readers must check those
    /// before enumerating them.
    /// </summary>
    public DtoSetup()
    {
        Abteilungen = new HashSet<IOptionItem<int>>();
        Brennstoffarten = new HashSet<string>();
        Selekts = new HashSet<string>();
        LogbuchArten = new HashSet<DtoLogbuchArt>();
        MessdatenArten = new HashSet<DtoMessdatenArt>();
    }

    public DtoGrunddatenTransfer<DtoEinstellungen> Einstellungen { get; set; }
    public IEnumerable<IOptionItem<int>> Abteilungen { get; set; }
    public IEnumerable<string> Brennstoffarten { get; set; }
    public IEnumerable<string> Selekts { get; set; }
    public IEnumerable<DtoLogbuchArt> LogbuchArten { get; set; }
    public IEnumerable<DtoMessdatenArt> MessdatenArten { get; set; }
    public IDictionary<int, string> Faelligkeiten { get; set; }
    public IEnumerable<IOptionItem<int>> Monteure { get; set; }
    public IEnumerable<string> IntervallSelekts { get; set; }
    public IEnumerable<string> VertragSelekts { get; set; }
    public IEnumerable<DtoRegieStatus> Status { get; set; }
    public IEnumerable<DtoAdresszuordnungArt> AdresszuordnungArten { get; set; }
    public IEnumerable<DtoGeraetMaske> GeraeteMasken { get; set; }
}
