/*
 * Plain data holder for one row keyed by Name, carrying a SpaltenDef string, a nullable float
 * ZeilenHoehe, an Ebene with its EbeneBeschr text, and ErfasstUser/ErfasstDatum and
 * GeaendertUser/GeaendertDatum pairs.
 */
using System;

namespace Alvedor.Api.Model.Entities.Wartung;

public partial class WartGridMasken
{
    /// <summary>
    /// primary key
    /// </summary>
    public string Name { get; set; } = null!;

    public string? Kennung { get; set; }

    public string? Beschreibung { get; set; }

    public string? SpaltenDef { get; set; }

    public float? ZeilenHoehe { get; set; }

    public byte[]? UpsizeTs { get; set; }

    public long IdWartGridMasken { get; set; }

    public int? Ebene { get; set; }

    public string? EbeneBeschr { get; set; }

    public string? ErfasstUser { get; set; }

    public DateTime? ErfasstDatum { get; set; }

    public string? GeaendertUser { get; set; }

    public DateTime? GeaendertDatum { get; set; }

    public WartGridMasken()
    {
    }

}
