using Alvedor.Api.Service.Services.Druck.Contracts;
using Alvedor.Api.Service.Services.Firmenstamm.Contracts;
using evrilix.Reporting;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Druck;

/// <summary>
/// Basis der Druckdienste: hält die List &amp; Label-Instanz des Drucks und exportiert ein Druckprojekt als PDF.
/// </summary>
internal abstract class DruckService
{
    private readonly IFirmenstammService _firmenstammService;

    protected DruckService(ILogger logger, IListLabelFactory listLabelFactory, IFirmenstammService firmenstammService)
    {
        Logger = logger;
        // Each print service instance gets its own List & Label instance from the factory.
        ListLabel = listLabelFactory.CreateListLabel();
        _firmenstammService = firmenstammService;
    }

    protected ILogger Logger { get; }

    /// <summary>List &amp; Label-Instanz, der die Ableitungen Datenquelle und Tabellen geben.</summary>
    protected ListLabel ListLabel { get; }

    /// <summary>
    /// Druckt das Projekt mit den Daten der <see cref="ListLabel"/>-Instanz und den Daten der eigenen Firma als PDF.
    /// </summary>
    /// <param name="projectFile">Pfad der Projektdatei (Formular).</param>
    protected async Task<MemoryStream> DruckeAsync(string projectFile)
    {
        Logger.LogTrace("{Method} ({projectFile})", nameof(DruckeAsync), projectFile);

        // The company data is added on every call, after the derived class has filled its own
        // data.
        ListLabel.Variables.AddFromObject(await _firmenstammService.LoadEigeneFirmaAsync());

        // The Guid file name keeps concurrent prints from writing to the same temp file.
        var pdfDatei = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.pdf");
        try
        {
            ListLabel.Export(new ExportConfiguration(LlExportTarget.Pdf, pdfDatei, projectFile));
            // The PDF is read fully into memory before the finally block deletes the file. The
            // caller owns the returned stream.
            return new MemoryStream(await File.ReadAllBytesAsync(pdfDatei));
        }
        finally
        {
            // Also runs when the export throws. File.Delete does not throw if the file was never
            // created.
            File.Delete(pdfDatei);
        }
    }
}
