namespace Alvedor.Api.Model.Values.Wartungswesen;

/// <summary>
/// Almost every name is an alias of -1, 0, 1 or 2; only Softwarepflege adds a value (3). An unset
/// value is 0, Rahmen, not NichtZugewiesen.
/// </summary>
public enum Anlagenart
{
    NichtZugewiesen = -1,
    Rahmen = 0,
    Gruppe = 1,
    Anlage = 2,
    /// <summary>
    /// All the "none" names below equal -1, so ToString on -1 may return any of them.
    /// </summary>
    Undefiniert = NichtZugewiesen,
    // Namen der Aufrufer (004/006)
    Gruppenanlage = Gruppe,
    Rahmenanlage = Rahmen,
    Wartungsanlage = Anlage,
    WartungsAnlage = Anlage,
    WartungAnlage = Anlage,
    Einzelanlage = Anlage,
    WartungGruppenanlage = Gruppe,
    WartungRahmenanlage = Rahmen,
    Keine = NichtZugewiesen,
    Unbekannt = NichtZugewiesen,
    // Namen der Aufrufer (004, mob. Monteur Wartung): PV = physikalische (Einzel-)Anlage mit Geräten und Messdaten
    PV = Anlage,
    Sonstiges = NichtZugewiesen,
    None = NichtZugewiesen,
    // Namen der Aufrufer (004, Archiv): Vorgabe der Bezugsuche ist die (Einzel-)Anlage, "nichts" heißt ohne Anlagenart
    Kaeltetechnik = Anlage,
    nichts = NichtZugewiesen,
    // Namen der Aufrufer (004, Termine/Archiv): Wartung = die Anlage, sonst ohne Anlage
    Wartung = Anlage,
    Sonstige = NichtZugewiesen,
    Ohne = NichtZugewiesen,
    Reinigung = NichtZugewiesen,
    // Namen der Aufrufer (004, Vorgangssuche/Wartung): Einzel-, Gruppen- und Rahmenanlagen
    EinzelMk = Anlage,
    Einzel = Anlage,
    Heizung = Anlage,
    WEINTEAPP = Anlage,
    GruppenMk = Gruppe,
    GruppenanlageTec = Gruppe,
    Alarmanlage = Rahmen,
    Physikalisch = Anlage,
    Logisch = Gruppe,
    // Sperren der Anlagendaten (004): Geräte und Messdaten gehören zur Einzelanlage
    Wartungshistorie = Anlage,
    Wartung_Kwartalsmessdaten = Anlage,
    Softwarepflege = 3,
}
