namespace Alvedor.Api.Model.Values;

/// <summary>
/// This enum is backed by short. Most names are aliases, so ToString on a value with several names
/// may return any of them. Compare values, not names.
/// </summary>
public enum ProjektHauptstatus : short
{
    NochNichtVergeben = 0,
    NichtErhalten = 1,
    NeuAusgeschrieben = 2,
    Ersatzangebot = 3,
    Zurueckgestellt = 4,
    NichtErhaltenZuTeuer = 5,
    NichtErhaltenSonstigeGruende = 6,
    Zugesagt = 7,
    Erhalten = 8,
    Abgeschlossen = 9,
    Ausgearbeitet = Abgeschlossen, // Name der Aufrufer (004): Projekt abgeschlossen
    InUeberwachung = Erhalten, // Name der Aufrufer (004, HalloPetraService: offene Aufträge bis "erhalten")
    Montage = Erhalten, // Name der Aufrufer (004, Baustellenlager): laufendes Sammelprojekt der Montage
    // Namen der Aufrufer (004, Zeiterfassung)
    Beauftragt = Erhalten,
    /// <summary>
    /// Gewonnen is 0, the same value as NochNichtVergeben, not Erhalten (8).
    /// </summary>
    Gewonnen = NochNichtVergeben, // Auftrag noch nicht eingegangen, wie NochNichtEingegangen und Erfasst daneben
    AbschlussInBearbeitung = Erhalten,
    AuftragsAbgeschlossen = Abgeschlossen,
    NochNichtEingegangen = NochNichtVergeben,
    Erfasst = NochNichtVergeben,
    Angebot = NochNichtVergeben,
    Interessent = NeuAusgeschrieben,
    KalkulationAnfrage = NeuAusgeschrieben,
    KalkulationAbgeschlossen = Ersatzangebot,
    Planung = Zurueckgestellt,
}
