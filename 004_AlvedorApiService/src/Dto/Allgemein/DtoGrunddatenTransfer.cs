namespace Alvedor.Api.Service.Dto.Allgemein;

/// <summary>
/// Aus dem Grunddaten-Inhalt gelesene Einstellungen samt der Id des Grunddaten-Eintrags.
/// </summary>
public class DtoGrunddatenTransfer<T>
{
    /// <summary>
    /// Id of the DtoGrunddaten entry the settings were read from.
    /// </summary>
    public long Id { get; set; }

    public T Grunddaten { get; set; }
}
