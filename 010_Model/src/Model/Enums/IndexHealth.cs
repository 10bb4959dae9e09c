/*
 * Health levels plus Unknown; Green is 0, the default.
 */
namespace Alvedor.ElasticSearch.Library.Model.Enums
{
    public enum IndexHealth
    {
        Green,
        Yellow,
        Red,
        Unknown
    }
}
