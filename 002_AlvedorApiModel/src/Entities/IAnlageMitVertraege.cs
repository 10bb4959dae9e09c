/*
 * Gives implementers a settable Vertraege collection whose elements are constrained to
 * IWartungVertrag.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities
{
    public interface IAnlageMitVertraege<T> where T : IWartungVertrag
    {
        ICollection<T> Vertraege { get; set; }
    }
}
