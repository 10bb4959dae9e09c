using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck;

namespace Alvedor.Api.Service.Dto.MobilerMonteur;

/// <summary>
/// Base shape for DtoMobilerMonteurAuftragHistorieInfo and DtoMobilerMonteurAuftragInfoKomplett.
/// Fields added here appear in both.
/// </summary>
public class DtoMobilerMonteurAuftragInfo
{
   public int MontageauftragId { get; set; }

   /// <summary>
   /// Declared non-nullable but has no initializer, so it is null until assigned.
   /// </summary>
   public string MontageauftragNummer { get; set; }

   /// <summary>
   /// Inhalt des Felds Betreff aus dem Auftrag.
   /// </summary>
   public string? Betreff { get; set; }

   /// <summary>
   /// Inhalt des Felds Adresskürzel aus dem Auftrag.
   /// </summary>
   public string? Adresskuerzel { get; set; }

   /// <summary>
   /// Gibt Adresse zurück. Es wird in folgender Reihenfolge versucht die Adresse aufzulösen:
   /// <ul>
   ///   <li>Adresse auf Montageauftrag</li>
   ///   <li>Standortadresse von Anlage auf Montageauftrag</li>
   ///   <li>Standortadresse der Anlage auf dem Wartungsergebnis</li>
   ///   <li>Standortadresse der Anlage auf dem Wartungsvertrag</li>
   ///   <li>Bevorzugte Ansprechpartneradresse auf Montageauftrag</li>
   /// </ul>
   /// Sollte eine Adresse gefunden werden, wird Feld <c>AdresseAusPersAnsp</c> auf true gesetzt. Es wird also mindestens die Anschrift gefüllt.
   /// </summary>
   public DtoAdresseGeolocation? Adresse { get; set; }

   /// <summary>
   /// Inhalt des Feldes Auftraggeber aus dem Auftrag.
   /// </summary>
   public string? Auftraggeber { get; set; }

   /// <summary>
   /// Vorgangsart, zu der dieser Montageauftrag gehört.
   /// </summary>
   public Vorgangsart Vorgangsart { get; set; }

   /// <summary>
   /// Eindeutiger Vorgangsnummer zu einem Vorgang in P3.
   /// </summary>
   public string? Vorgangsnummer { get; set; }
   
   /// <summary>
   /// Termininfos
   /// </summary>
   public DtoMontageauftragTermin? Termin { get; set; }

   /// <summary>
   /// Summe aus Spalte Planstunden.
   /// </summary>
   public decimal Planstunden { get; set; }

   /// <summary>
   /// Planstunden above is a non-nullable decimal, unlike the nullable sum in
   /// DtoAuftragvorratSumme. A missing value therefore shows up here as 0.
   /// </summary>
   public Status Status { get; set; }

   public DateTime LetzteAenderung { get; set; }

   /// <summary>
   /// Explicitly null by default; it stays null when no last assignment is supplied.
   /// </summary>
   public DtoLetzterEinsatz? LetzterEinsatz { get; set; } = null;

   /// <summary>
   ///  Im Test hat sich gezeigt, dass dieses Feld deutlich brauchbarer als "InfoFuerMonteur" ist und damit zusammen mit dem Feld Info für Monteur im Frontend verwernedet werden kann.
   /// </summary>
   public string? Bemerkung { get; set; }
   
   public string? Anlagennummer { get; set; }
   
   public Anlagenart? Anlagenart { get; set; }
   
   /// <summary>
   ///  Im Test hat sich gezeigt, dass dieses Feld eher keine Infos für den Monteur erhalten (war öfter leer). Das Feld Bemerkung(Kopf) hat sich hier deutlich brauchbarer gezeigt.
   /// </summary>
   public string? InfoFuerMonteur { get; set; }
}
