using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace evrilix.ListLabel.Export.PowerPoint;

/// <summary>
/// Zustand eines PowerPoint-Exportjobs zwischen den Aufrufen von List &amp; Label.
/// </summary>
internal sealed class PowerPointExportConfig
{
    /// <summary>
    /// Fixed at construction and in step with which target ExportTraceListener writes to.
    /// </summary>
    internal readonly bool _debug;
    internal int ProgressManagerId;
    internal int TextAreaCount;
    internal int TableCount;

    public PowerPointExportConfig(bool debug)
    {
        _debug = debug;
        // When debugging is off, the listener writes to TextWriter.Null, so callers can trace
        // without checking _debug first.
        ExportTraceListener = debug
            ? new TextWriterTraceListener(Path.Combine(Path.GetTempPath(), "evrilix.ListLabel.Export.PowerPoint.log"))
            : new TextWriterTraceListener(TextWriter.Null);
    }

    /// <summary>Protokoll des Jobs; schreibt nur im Debug-Modus in eine Datei im Temp-Verzeichnis.</summary>
    public TraceListener ExportTraceListener { get; }
    public ILlProgressManager ProgressManager { get; set; }

    public PowerPointPresentation Presentation { get; set; }
    public Dictionary<int, PowerPointTextBox> TextAreas { get; } = new Dictionary<int, PowerPointTextBox>();

    public Dictionary<int, PowerPointTable> Tables { get; } = new Dictionary<int, PowerPointTable>();
    public int ColNum { get; set; }
    public PowerPointCell LastTableCell { get; set; }

    /// <summary>Zellen je Zeilennummer mit ihrer linken und rechten Kante.</summary>
    public Dictionary<long, Dictionary<PowerPointCell, KeyValuePair<double, double>>> Cells { get; } = new Dictionary<long, Dictionary<PowerPointCell, KeyValuePair<double, double>>>();
    public List<double> CellCoordinates { get; } = new List<double>();
}
