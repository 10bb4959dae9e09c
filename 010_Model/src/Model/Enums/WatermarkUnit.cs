/*
 * Units for a watermark value; Percent is 0, the default.
 */
namespace Alvedor.ElasticSearch.Library.Model.Enums
{
    public enum WatermarkUnit
    {
        Percent,
        Megabyte,
        Gigabyte
    }
}
