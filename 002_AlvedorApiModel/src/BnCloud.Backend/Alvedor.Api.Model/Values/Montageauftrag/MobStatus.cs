namespace Alvedor.Api.Model.Values.Montageauftrag;

/// <summary>
/// Status des Mobil/APP Aftrags
/// </summary>
public enum MobStatus : short
{
    WartetaufAbholung = -1,
    Abgeholt = 0,
    Arbeitbegonnen=100,
    Arbeitpausierend=200,
    Arbeitbeendet=300,
    Auftragabgeschlossen=400,
    Auftragzurueckuebertragen=500,
    // Namen der Aufrufer (004/006)
    Neu = WartetaufAbholung,
    Aendern = WartetaufAbholung,
    Rueckgemeldet = Auftragzurueckuebertragen,
}
