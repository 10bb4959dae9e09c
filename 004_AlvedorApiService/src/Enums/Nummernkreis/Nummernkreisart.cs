namespace Alvedor.Api.Service.Enums.Nummernkreis;

public enum Nummernkreisart {
    /// <summary>
    /// Bearbeiter trägt von Hand eine frei gewählte NK-Bezeichnung ein.
    /// </summary>
    Manuell=0,

    /// <summary>
    /// Erster NK-Bezeichner (frei vorgegeben oder automatisch eins hoch gezählt)
    /// </summary>
    Startnummer,

    /// <summary>
    /// Maske has no description. Its implicit value is 2, following Startnummer at 1.
    /// </summary>
    Maske
}
