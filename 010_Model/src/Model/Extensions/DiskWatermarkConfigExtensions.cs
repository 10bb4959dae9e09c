/*
 * Turns a disk watermark configuration into the persistent-settings JSON body for an Elasticsearch
 * cluster, filling a missing high or low watermark from the next stricter one.
 */
using System.Text.Json.Nodes;
using Alvedor.ElasticSearch.Library.Model.Dto.Config;
using Alvedor.ElasticSearch.Library.Model.Enums;

namespace Alvedor.ElasticSearch.Library.Model.Extensions;

internal static class DiskWatermarkConfigExtensions
{
    private const string Prefix = "cluster.routing.allocation.disk.";

    /// <summary>
    /// Liefert den Body für PUT /_cluster/settings (persistent). Fehlt high, gilt flood_stage - 5 (bei mb/gb + 5),
    /// fehlt low, gilt high - 5 (bei mb/gb + 5); ein nicht ermittelbarer Wert (null) setzt den Elastic-Standard zurück.
    /// </summary>
    internal static string GetWatermarkSettingsString(this DtoDiskWatermarkConfig config)
    {
        // Without watermarks an empty default object is used, so only the values it carries reach
        // Format.
        var w = config.Watermarks ?? new DtoWatermarks();
        var flood = w.FloodWatermark;
        // Percent thresholds count used space and so step down: flood 95 gives high 90 and low 85.
        // Megabyte and gigabyte thresholds count free space and step up: flood 10 gives high 15
        // and low 20. A null flood makes any missing high or low null too.
        var high = w.HighWatermark ?? flood + (w.WatermarkUnit is WatermarkUnit.Megabyte or WatermarkUnit.Gigabyte ? 5 : -5);
        var low = w.LowWatermark ?? high + (w.WatermarkUnit is WatermarkUnit.Megabyte or WatermarkUnit.Gigabyte ? 5 : -5);

        var persistent = new JsonObject
        {
            [Prefix + "threshold_enabled"] = config.ThresholdEnabled,
            [Prefix + "watermark.low"] = Format(low, w.WatermarkUnit),
            [Prefix + "watermark.high"] = Format(high, w.WatermarkUnit),
            [Prefix + "watermark.flood_stage"] = Format(flood, w.WatermarkUnit),
        };
        return new JsonObject { ["persistent"] = persistent }.ToJsonString();
    }

    /// <summary>
    /// A null value stays null, and the JsonObject writes it as JSON null.
    /// </summary>
    private static string Format(int? wert, WatermarkUnit unit) => wert == null ? null : unit switch
    {
        WatermarkUnit.Megabyte => $"{wert}mb",
        WatermarkUnit.Gigabyte => $"{wert}gb",
        _ => $"{wert}%",
    };
}
