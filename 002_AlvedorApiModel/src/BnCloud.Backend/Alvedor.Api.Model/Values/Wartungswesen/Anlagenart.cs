namespace Alvedor.Api.Model.Values.Wartungswesen;

public enum Anlagenart
{
    NichtZugewiesen = -1,
    Rahmen = 0,
    Gruppe = 1,
    Anlage = 2,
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
}
