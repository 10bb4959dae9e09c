namespace Alvedor.Api.Model.Entities.Personal;

public enum VerarbeitungsMerker : short
{
    EingerechneteStunden = 0,
    Zuschlaege = 1,
    FesteBetraege = 2,
    VariableBetraege = 3,
    Urlaub = 4,
    Krankheit = 5,
    Schule = 6,
    GleitzeitBuchung = 7,
    Pause = 8,
    GleitzeitKorrektur = 9,
    GleitzeitAuszahlung = 10,
    // Namen der Aufrufer (004)
    Krank = Krankheit,
    Lohnart = FesteBetraege,
    BetragsPause = VariableBetraege,
    // Lohnarten von Buchungen auf Vorgänge (nur Filter der Zeiterfassung, so nicht gespeichert)
    Projekt = 11,
    Regie = 12,
    Wartung = 13,
}
