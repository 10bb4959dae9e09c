using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace evrilix.ListLabel.Export.Word;

/// <summary>
/// Zustand eines Word-Exportjobs zwischen den Aufrufen von List &amp; Label.
/// </summary>
internal sealed class WordExportConfig : IDisposable
{
    /// <summary>
    /// Holds the state of one export job.
    /// </summary>
    internal readonly bool _debug;
    internal int ProgressManagerId;
    internal int TextAreaCount;
    internal int TableCount;

    public WordExportConfig(bool debug)
    {
        _debug = debug;
        // With debug off, the listener writes to TextWriter.Null, so trace calls need no debug
        // check of their own.
        ExportTraceListener = debug
            ? new TextWriterTraceListener(Path.Combine(Path.GetTempPath(), "evrilix.ListLabel.Export.Word.log"))
            : new TextWriterTraceListener(TextWriter.Null);
    }

    /// <summary>Protokoll des Jobs; schreibt nur im Debug-Modus in eine Datei im Temp-Verzeichnis.</summary>
    public TraceListener ExportTraceListener { get; }
    public ILlProgressManager ProgressManager { get; set; }
    public IDictionary<string, string> Options { get; } = new Dictionary<string, string>();
    /// <summary>
    /// Scaling is in percent, so 100 means unscaled.
    /// </summary>
    public double ScalingPercentageWidth { get; set; } = 100;
    public double ScalingPercentageHeight { get; set; } = 100;

    public WordDocument Document { get; set; }
    public WordPage CurrentWordPage { get; set; } = new WordPage();
    public Dictionary<int, WordTextArea> TextAreas { get; } = new Dictionary<int, WordTextArea>();

    public Dictionary<int, WordTable> Tables { get; } = new Dictionary<int, WordTable>();
    public Dictionary<string, int> LastTableIds { get; } = new Dictionary<string, int>();
    public Dictionary<int, int> LastSequenceID { get; } = new Dictionary<int, int>();
    public WordTableCell LastTableCell { get; set; }
    public bool MarginSubstracted { get; set; }
    public bool BorderSubstracted { get; set; }

    /// <summary>Zellen je Zeilennummer mit ihrer linken und rechten Kante.</summary>
    public Dictionary<long, Dictionary<WordTableCell, KeyValuePair<double, double>>> Cells { get; } = new Dictionary<long, Dictionary<WordTableCell, KeyValuePair<double, double>>>();
    /// <summary>
    /// Holds the horizontal coordinates collected for cells.
    /// </summary>
    public List<double> CellCoordinates { get; } = new List<double>();

    /// <summary>Zeilen (Text, Skalierung), die AddLineProperty sammelt und WriteLineProperties in die Zelle schreibt.</summary>
    public List<KeyValuePair<string, double>> linePropertiesDictionary { get; } = new List<KeyValuePair<string, double>>();

    /// <summary>
    /// Closes the log and the package. Document is null when no document was ever created.
    /// </summary>
    public void Dispose()
    {
        ExportTraceListener.Dispose();
        Document?.Dispose();
    }
}
