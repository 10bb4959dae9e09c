/*
 * Typed search results: each hit carries its document id, score and document, and a container
 * groups the hits with time taken and total count.
 */
using System.Collections.Generic;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;

namespace Alvedor.ElasticSearch.Library.Model.Dto.Suchergebnis;

public class DtoSuchergebnis<T> where T : DtoDocument
{
    public string DokumentenId { get; set; }
    public double Score { get; set; }
    public T Ergebnis { get; set; }
}

public class DtoSuchergebnisContainer<T> where T : DtoDocument
{
    /// <summary>
    /// Total is a separate count, not the length of Treffer.
    /// </summary>
    public long Took { get; set; }
    public long Total { get; set; }
    public IEnumerable<DtoSuchergebnis<T>> Treffer { get; set; }
}
