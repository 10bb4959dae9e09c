using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.Word;

/// <summary>
/// Das .docx-Paket eines Exportjobs: nimmt die fertigen Seiten auf und schreibt die Datei.
/// </summary>
public class WordDocument : IDisposable
{
    private readonly WordprocessingDocument _package;
    private readonly Body _body = new Body();

    /// <summary>Legt die Datei an (wirft IOException, wenn sie nicht geschrieben werden kann).</summary>
    public WordDocument(string path, IDictionary<string, string> options)
    {
        _package = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document);
        // The body is kept in a field so that pages appended later land in this document part.
        _package.AddMainDocumentPart().Document = new Document(_body);
    }

    public WordPageProperties PageProperties { get; set; } = new WordPageProperties();

    public MainDocumentPart GetDocumentPart() => _package.MainDocumentPart;

    /// <summary>
    /// Each page is one paragraph, and the order of the calls is the page order.
    /// </summary>
    public void SaveCurrentPage(WordPage page) => _body.Append(page.Paragraph);

    /// <summary>Entfernt den Seitenumbruch hinter der letzten Seite und hängt die Abschnittseigenschaften an.</summary>
    public void FinishDocument()
    {
        // Only the last run of the last paragraph is checked. Removing its page break stops a
        // blank page from appearing at the end.
        var lastRun = _body.Elements<Paragraph>().LastOrDefault()?.Elements<Run>().LastOrDefault();
        if (lastRun != null && lastRun.Elements<Break>().Any(b => b.Type?.Value == BreakValues.Page))
        {
            lastRun.Remove();
        }
        // Section properties must be the last child of the body, so this must run after the last
        // SaveCurrentPage.
        _body.Append(PageProperties.Serialize());
    }

    /// <summary>Schreibt das Dokument und schließt die Datei.</summary>
    public void SaveDocument()
    {
        // After this the package is closed, and the document cannot be changed any more.
        _package.Save();
        _package.Dispose();
    }

    public void Dispose() => _package.Dispose();
}
