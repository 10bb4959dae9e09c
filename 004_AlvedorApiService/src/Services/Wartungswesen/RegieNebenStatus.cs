namespace Alvedor.Api.Service.Services.Wartungswesen;

/// <summary>
/// Nebenstatus (BAuftragStatus) eines Regie-/Wartungsauftrags. 99 ist der Nebenstatus der Standardstatus
/// (RegieStatusService: Schlüssel "Hauptstatus|Unterstatus|99").
/// </summary>
internal enum RegieNebenStatus
{
    /// <summary>
    /// Keep at 99, the third segment of the status key above.
    /// </summary>
    NichtAbgeschlossen = 99,
}
