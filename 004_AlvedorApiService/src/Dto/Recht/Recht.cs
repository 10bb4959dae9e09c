/*
 * Defines the restriction kinds, permission ids and access levels used by the permission DTOs,
 * each member with an explicit number.
 */
namespace Alvedor.Api.Service.Dto.Recht
{
    #region (internal) Methodische Enums hier und nicht separat als/in eigene Datei/en, um die Klassenanzahl im Assembly gering zu halten
    /// <summary>
    /// Values 0 and 2 are set explicitly, and no member has 1.
    /// </summary>
    public enum BeschraenkungsTyp
    {
        Projekt = 0,
        Adresse = 2,
    }
    #endregion

    /// <summary>
    /// Members are grouped by area, not sorted by number: Kassenbuch_Aufruf is 19, while
    /// Regie_Aufruf is 10 and Stundenerfassung_Aufruf is 20. A new member needs a number checked
    /// against the whole list.
    /// </summary>
    public enum Recht
    {
        Projekt_Aufruf = 0,

        // Regiearbeitsnachweis
        Regie_Aufruf = 10,

        // Adressen
        Adressen_Aufruf = 160,
        Adressen_Adresssperre = 161,
        Adressen_Kreditlimit = 162,
        Adressen_Debitoren = 164,

        // Wartungswesen
        Wartung_Allgemein = 310,
        Wartung_Geraete = 311,
        Wartung_Auftraege = 313,
        Wartung_Messdaten = 314,
        Wartung_Vertrag = 315,

        // Archiv
        Archiv_Allgemein = 330,

        // Aktivitätenmanagement
        Aktivitaetenmanagement_Aufruf = 350,
        Aktivitaetenmanagement_NichtEigene = 351,
        Aktivitaetenmanagement_WegDelegieren = 352,

        // Montageauftragsjournal
        Montageauftragsjournal_Aufruf = 363,

        // Geraete
        Geraete_Aufruf = 281,

        // Personal - Lohnart Regel-arbeitszeit
        PersonalLohnartRegelarbeitszeit_Aufruf = 210,

        // Angebot
        Angebot_Aufruf = 180,

        // Rechnung
        Rechnung_Aufruf = 190,

        // Stundenerfassung
        Stundenerfassung_Aufruf = 20,

        // Eingangsrechnung
        Eingangsrechnungsbuch_Aufruf = 291,

        // Kassenbuch
        Kassenbuch_Aufruf = 19,

        // Bestellung
        Bestellung_Allgemein = 30,
        BestellPositionen_Allgemein = 31,
    }

    /// <summary>
    /// Values rise in steps of 10, from Kein at 0 to Loeschen at 30.
    /// </summary>
    public enum RechtLevel
    {
        Kein = 0,
        Lesen = 10,
        Schreiben = 20,
        Loeschen = 30
    }
}
