/*
 * Time-recording settings. They hold flags for the allowed entry modes (manual, start/stop,
 * breaks, time of day) and for the allowed booking targets. There is also an optional look-back
 * limit in days and optional Lohnart numbers for time-of-day and break bookings.
 */
namespace Alvedor.Api.Service.Dto.Zeiterfassung;

public class DtoEinstellungen
{
    public bool ManuellZugelassen { get; set; }
    
    public int? TageZurueckInDieVergangenheit { get; set; }

    public bool StartStopZugelassen { get; set; }

    public bool PausenZugelassen { get; set; }

    public bool TageszeitZugelassen { get; set; }

    public int? TageszeitLohnart { get; set; }

    public int? PausenLohnart { get; set; }

    public bool BuchungAufNochNichtEingegangeAuftraege { get; set; }

    public bool BuchungAufAbgeschlosseneAuftraege { get; set; }

    public bool BuchungAufLohnartUrlaub { get; set; }

    public bool BuchungAufLohnartKrank { get; set; }

    public bool BuchungAufLohnartSchule { get; set; }
}
