/*
 * Holds disk watermark levels as nullable integers, read in the unit that WatermarkUnit names.
 */
using System;
using Alvedor.ElasticSearch.Library.Model.Enums;

namespace Alvedor.ElasticSearch.Library.Model.Dto.Config;

public class DtoWatermarks
{
    /// <summary>
    /// Nullable, so an unset level can be told apart from zero.
    /// </summary>
    public int? LowWatermark { get; set; }
    public int? HighWatermark { get; set; }
    public int? FloodWatermark { get; set; }

    /// <summary>
    /// Percent unless set otherwise; the three levels share this one unit.
    /// </summary>
    public WatermarkUnit WatermarkUnit { get; set; } = WatermarkUnit.Percent;

    [Obsolete("Setting will not be used currently, because it is not yet supported. As of ElasticSearch 8.6.0 it will be used.")]
    public int? LowHeadroom { get; set; }

    [Obsolete("Setting will not be used currently, because it is not yet supported. As of ElasticSearch 8.6.0 it will be used.")]
    public int? HighHeadroom { get; set; }

    [Obsolete("Setting will not be used currently, because it is not yet supported. As of ElasticSearch 8.6.0 it will be used.")]
    public int? FloodHeadroom { get; set; }
}
