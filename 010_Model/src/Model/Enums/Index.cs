/*
 * Names the indices; Artikel is 0, the default value.
 */
namespace Alvedor.ElasticSearch.Library.Model.Enums
{
    public enum Index
    {
        Artikel,
        Archiv,
        Aktivitaeten,
        Adressen
    }
}
