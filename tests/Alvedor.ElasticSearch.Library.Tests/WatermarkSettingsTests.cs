/*
 * Checks the JSON that DtoDiskWatermarkConfig.GetWatermarkSettingsString emits for the disk
 * allocation settings, read from its "persistent" object, including how missing low and high
 * watermarks are filled in.
 */
using System.Text.Json.Nodes;
using Alvedor.ElasticSearch.Library.Model.Dto.Config;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Alvedor.ElasticSearch.Library.Model.Extensions;
using Xunit;

namespace Alvedor.ElasticSearch.Library.Tests;

public class WatermarkSettingsTests
{
    private const string Prefix = "cluster.routing.allocation.disk.";

    /// <summary>
    /// Traced rows: flood 95 % alone gives low 85 % and high 90 %, and a given low of 70 is kept.
    /// Gigabyte values are written as given with a gb suffix. With no values at all, the three
    /// watermark keys are absent or null.
    /// </summary>
    [Theory]
    [InlineData(null, null, 95, WatermarkUnit.Percent, "85%", "90%", "95%")]
    [InlineData(70, null, 95, WatermarkUnit.Percent, "70%", "90%", "95%")]
    [InlineData(10, 5, 2, WatermarkUnit.Gigabyte, "10gb", "5gb", "2gb")]
    [InlineData(null, null, null, WatermarkUnit.Percent, null, null, null)]
    public void High_und_low_werden_aus_flood_stage_abgeleitet(int? low, int? high, int? flood, WatermarkUnit unit,
        string erwLow, string erwHigh, string erwFlood)
    {
        var config = new DtoDiskWatermarkConfig
        {
            ThresholdEnabled = true,
            Watermarks = new DtoWatermarks { LowWatermark = low, HighWatermark = high, FloodWatermark = flood, WatermarkUnit = unit }
        };

        // Keys are flat dotted names, so each lookup joins Prefix with the setting name rather
        // than walking nested objects.
        var persistent = JsonNode.Parse(config.GetWatermarkSettingsString())!["persistent"]!;

        Assert.True(persistent[Prefix + "threshold_enabled"]!.GetValue<bool>());
        Assert.Equal(erwLow, persistent[Prefix + "watermark.low"]?.GetValue<string>());
        Assert.Equal(erwHigh, persistent[Prefix + "watermark.high"]?.GetValue<string>());
        Assert.Equal(erwFlood, persistent[Prefix + "watermark.flood_stage"]?.GetValue<string>());
    }
}
