/*
 * Maps a process kind and its numeric status to one of four German status texts. Regie uses codes
 * 0, 2, 3 and 4, while Projekt and Wartung share another scheme with 0, 1, 8 and 9; any other
 * code, and any other kind, gives "Auftrag noch nicht vergeben".
 */
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Services;

internal class StatusService : IStatusService
{
    private const string AuftragErhalten = "Auftrag erhalten";
    private const string AuftragAbgeschlossen = "Auftrag abgeschlossen";
    private const string AuftragNichtErhalten = "Auftrag nicht erhalten";
    private const string AuftragNochNichtVergeben = "Auftrag noch nicht vergeben";

    /// <summary>
    /// Ermittelt den statustext für Rücksendemapen, Textannahmen und Regien
    /// </summary>
    /// <param name="vorgangsart">Vorgangsart: Rücksendemape=0, Textannahme=1, Regie=2</param>
    /// <param name="status">Status</param>
    public string GetHauptstatusText(HauptvorgangArt vorgangsart, int status)
    {
        // Regie codes equal the leading digit of the main keys with the same texts in
        // RegieStatusService, e.g. 2 and "2|6|99" both give "Auftrag abgeschlossen"; Regie code 1
        // falls through to the default text.
        return vorgangsart switch
        {
            HauptvorgangArt.Regie => status switch
            {
                0 => AuftragErhalten,
                2 => AuftragAbgeschlossen,
                3 => AuftragNichtErhalten,
                4 => AuftragNochNichtVergeben,
                _ => AuftragNochNichtVergeben
            },
            HauptvorgangArt.Projekt => status switch
            {
                0 => AuftragNochNichtVergeben,
                1 => AuftragNichtErhalten,
                8 => AuftragErhalten,
                9 => AuftragAbgeschlossen,
                _ => AuftragNochNichtVergeben
            },
            HauptvorgangArt.Wartung => status switch
            {
                0 => AuftragNochNichtVergeben,
                1 => AuftragNichtErhalten,
                8 => AuftragErhalten,
                9 => AuftragAbgeschlossen,
                _ => AuftragNochNichtVergeben
            },
            _ => AuftragNochNichtVergeben
        };
    }
}
