/*
 * Disk watermark settings: a switch for threshold checking plus the watermark values.
 */
namespace Alvedor.ElasticSearch.Library.Model.Dto.Config;

public class DtoDiskWatermarkConfig
{
    public bool ThresholdEnabled { get; set; }
    public DtoWatermarks Watermarks { get; set; }
}
