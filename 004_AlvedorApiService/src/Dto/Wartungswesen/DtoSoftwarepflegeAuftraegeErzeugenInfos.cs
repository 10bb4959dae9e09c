/*
 * Holds the input for generating Softwarepflege orders: a filter with a required Stichtag, an
 * optional VertagMindestensBis date and an optional Brennstoffart, plus free strings passed along
 * with it.
 */
using System;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoSoftwarepflegeAuftraegeErzeugenInfos
{
    public DtoSoftwarepflegeAuftraegeErzeugenFilter Filter { get; set; }
    public string BetreffErgaenzung { get; set; }
    public string KoArt { get; set; }
    public string RohstPr { get; set; }
    public string VerarbVoreinst { get; set; }
}

public class DtoSoftwarepflegeAuftraegeErzeugenFilter
{
    public string AnlagenBrennstoffart { get; set; }
    public DateTime? VertagMindestensBis { get; set; }
    /// <summary>
    /// Stichtag is non-nullable, so an omitted value arrives as DateTime.MinValue rather than null.
    /// </summary>
    public DateTime Stichtag { get; set; }
}
