/*
 * Bundles the start-up data a client receives into one object: rights, users, devices and groups,
 * lookup tables, licensed modules, the server version and calendar settings. Only Lookups is
 * created here, as a get-only property, so callers fill its dictionaries instead of replacing it.
 * Every other member is null, 0 or false until set.
 */
using System.Collections.Generic;
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto.Geraet;
using Alvedor.Api.Service.Dto.Benutzer;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.Core;

public class DtoCoreSetup
{
    public IDictionary<int,int> Rechte { get; set; }
    public IEnumerable<DtoBenutzer> Benutzer { get; set; }
    public IEnumerable<DtoGeraet> Geraete { get; set; }
    public IEnumerable<DtoGeraetegruppe> Geraetegruppen { get; set; }
    /// <summary>
    /// Monteurgruppen and Benutzergruppen use the same generic group type, keyed by int and by
    /// string respectively.
    /// </summary>
    public IEnumerable<DtoMitarbeiterGruppe<int>> Monteurgruppen { get; set; }
    public IEnumerable<DtoMitarbeiterGruppe<string>> Benutzergruppen { get; set; }
    public DtoCoreLookups Lookups { get; } = new DtoCoreLookups();
    public IEnumerable<string> LizenzierteModule { get; set; }
    public DtoVersion ServerVersion { get; set; }
    public IEnumerable<string> ArchivThumbnailSupportedFileExtensions { get; set; }
    public IEnumerable<IOptionItem<int>> AktivesPersonal { get; set; }
    /// <summary>
    /// Maps each key to an int array. Nothing here fixes the length of that array.
    /// </summary>
    public IDictionary<int, int[]> AdressartHintergrundfarbenRgb { get; set; }
    public int PersonalNr { get; set; }
    public IEnumerable<DtoTerminKorrespondierenderTeilnehmer> KorrespondierendeTeilnehmer { get; set; }
    public DtoTerminSetup Kalender { get; set; }
    public bool WartungV2 { get; set; }
    public bool IsGoogleApiKeySet { get; set; }
    public IEnumerable<IOptionItem<int>> Aktivitaetenarten { get; set; }
}
