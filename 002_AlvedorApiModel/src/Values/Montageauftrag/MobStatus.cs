namespace Alvedor.Api.Model.Values.Montageauftrag;

/// <summary>
/// Status des Mobil/APP Aftrags
/// </summary>
public enum MobStatus : short
{
    /// <summary>
    /// The value -1 marks a job still waiting to be fetched; the unset value 0 already means
    /// Abgeholt. Neu, Aendern, NichtBearbeitet and Offline all store -1.
    /// </summary>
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
    // Namen der Aufrufer (004, mob. Monteur): Auftrag muss neu abgeholt werden
    NichtBearbeitet = WartetaufAbholung,
    Offline = WartetaufAbholung,
    Nicht_relevant = -2, // Name der Aufrufer (004, MfrConnect): Auftrag geht nie an den mob. Monteur
}
