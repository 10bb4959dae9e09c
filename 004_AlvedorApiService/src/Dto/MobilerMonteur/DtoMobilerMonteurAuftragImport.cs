using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.MobilerMonteur;

/// <summary>
/// Every field is nullable, so an import may omit any of them.
/// </summary>
public class DtoMobilerMonteurAuftragImport
{
   //Basisdaten
   public string? MontageauftragNummer { get; set; } //HINWEIS: Feld wird vom SYSTEM gefüllt
   public string? Betreff { get; set; }
   public DtoTerminBase? Termin { get; set; }
   public DtoAdresse? Adresse { get; set; } // Hier die Adresse übertragen, falls eine vorhanden ist. Ansonsten die Rechnungsadresse.
   /// <summary>
   ///    Freies Textfeld, welches im Kopfbereich des Montageauftrags eingetragen werden kann.
   ///    Im Mobilen Montageauftrag wird es als "Info für Monteur" angezeigt.
   /// </summary>
   public string? Bemerkung { get; set; }
   public string? Auftraggeber { get; set; }
   
   //Allgemeine Felder
   public int? Abteilungsnummer { get; set; } //Hinweis: Wird für Absenderadresse bzw. für Naechsler benötigt
   
   //Kontaktinformationen
   /// <summary>
   /// Hier kann der Name des Ansprechpartners übergeben werden. Wenn kein Name übergeben wird, wird der Name
   /// als Kontakt1 in der Bemerkung des Auftragsdokuments als Info für den Monteur gespeichert
   /// </summary>
   public string? Kontakt1 { get; set; }
   /// <summary>
   /// Hier kann die Info zu Kontakt2 übermittelt werden. Wird Kontakt2 übergeben wird it in der Info für den Monteur (Bemerkung am Dokument)
   /// ebesnfall als Kontakt2 gespeichert.
   /// </summary>
   public string? Kontakt2 { get; set; }
   /// <summary>
   /// Hier kann die Info zu Kontakt3 übermittelt werden. Wird Kontakt2 übergeben wird it in der Info für den Monteur (Bemerkung am Dokument)
   /// ebenfall als Kontakt3 gespeichert.
   /// </summary>
   public string? Kontakt3 { get; set; }
   
   //Rechnungsadresse
   public string? RechName { get; set; }
   /// <summary>
   /// The billing address arrives as flat fields, separate from the structured Adresse object.
   /// </summary>
   public string? RechVorname { get; set; }
   public string? RechZusatz { get; set; }
   public string? RechStrasse { get; set; }
   public string? RechPLZ { get; set; }
   public string? RechOrt { get; set; }

   //Erweiterte Felder (Vorsicht, werden die Felder im Kommentar mit dem genutzten Feld im Objekt geändert, muss auch in der stored procedure der Mapping angepasst werden
   public DateTime? AnlageZeitpunkt { get; set; }
}
