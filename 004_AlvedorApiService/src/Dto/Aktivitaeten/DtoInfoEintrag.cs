/*
 * Info entry with text, user, kind and date. Nullable<T> is the same as T?, so every field except
 * InfoId may be null.
 */
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Dto.Aktivitaeten;

public class DtoInfoEintrag
{
    public int InfoId { get; set; }
    public Nullable<int> AktivitaetenId { get; set; }
    public string Info { get; set; }
    public string InfoUser { get; set; }
    public Nullable<InfoArt> InfoArt { get; set; }
    public Nullable<DateTime> InfoDatum { get; set; }
}
