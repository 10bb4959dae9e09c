/*
 * Search restrictions for archive entries: references, an OCR switch, folder ids and document
 * types.
 */
using System.Collections.Generic;

namespace Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter.Conditions;

public class DtoArchivCondition
{
    public IEnumerable<DtoArchivConditionBezug> Bezuege { get; set; }
    public bool OcrSearch { get; set; }
    public IEnumerable<int> OrdnerIds { get; set; }
    public IEnumerable<string> DokumentTypen { get; set; }
}

/// <summary>
/// Names one reference by number, kind and maintenance kind; HashHelper joins these three for its
/// hash.
/// </summary>
public class DtoArchivConditionBezug
{
    public int BezugArt { get; set; }
    public string BezugNummer { get; set; }
    /// <summary>
    /// The maintenance kind is 2 unless the caller sets it.
    /// </summary>
    public int BezugArtWartung { get; set; } = 2;
}
