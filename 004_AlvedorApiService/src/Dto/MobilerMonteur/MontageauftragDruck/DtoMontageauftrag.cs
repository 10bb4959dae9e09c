/*
 * Holds the print data for one order: header data, four addresses each with a Kuerzel, signature
 * images, positions, work times, completion state, dates, maintenance data and timestamps. The
 * collections start as empty arrays, so a print run can enumerate them without null checks unless
 * a caller sets null.
 */
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Model.Values.Montageauftrag;

namespace Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck
{
   public class DtoMontageauftrag
   {
      public string? Montageauftragsnummer { get; set; }
      public  string? Sachbearbeiter { get; set; }
      public DtoAbteilung? Abteilung { get; set; }
      public string? ZugeordneteProjNr { get; set; }
      public string? Vortext { get; set; }
      public DtoMontageauftragTermin? Termin { get; set; }

      #region Adressen

      /// <summary>
      /// Each DtoAdresseDetails is paired with its Kuerzel string; the two are set separately, so
      /// one may be filled without the other.
      /// </summary>
      public DtoAdresseDetails? Adresse { get; set; }
      public string? AdresseKuerzel { get; set; }
      public DtoAdresseDetails? ProjektAdresse { get; set; }
      public string? ProjektAdresseKuerzel { get; set; }
      public DtoAdresseDetails? RechnungAdresse { get; set; }
      public string? RechnungAdresseKuerzel { get; set; }
      public DtoAdresseDetails? BauherrAdresse { get; set; }
      public string? BauherrAdresseKuerzel { get; set; }

      #endregion
      
      // Bilder
      public System.Drawing.Image? UnterschriftKunde { get; set; }
      /// <summary>
      /// System.Drawing.Image implements IDisposable, so both signature images hold resources until
      /// they are disposed.
      /// </summary>
      public System.Drawing.Image? UnterschriftMonteur { get; set; }
      
      public IEnumerable<DtoPosition> Positionen { get; set; } = Array.Empty<DtoPosition>();
      public IEnumerable<DtoArbeitszeit> Arbeitszeiten { get; set; } = Array.Empty<DtoArbeitszeit>();
      public string? AusgefuehrteArbeiten { get; set; }
      /// <summary>
      /// ArbeitenErledigt defaults to false; NichtErledigtWeil is a separate optional text.
      /// </summary>
      public bool ArbeitenErledigt { get; set; }
      public string? NichtErledigtWeil { get; set; }
      public string? Unterzeichner { get; set; }
      public string? VorgangsNr { get; set; }
      public string? WartungsAnlagenNr { get; set; }
      public string? ProjBezeichnung { get; set; }
      public DateTime? DatumBeginn { get; set; }
      public DateTime? DatumFertigstellung { get; set; }
      public string? Auftraggeber { get; set; }
      
      /// <summary>
      /// Rendert boolean als 'TRUE'-String
      /// Enthält Kommentar auf Open-Template-Json
      /// </summary>
      public string? Info1 { get; set; }
      
      
      /// <summary>
      /// Enthält Kommentar auf Open-Template-Json
      /// </summary>
      public string? Info2 { get; set; }
      
      /// <summary>
      /// Rendert double als Money-String
      /// Enthält Kommentar auf Open-Template-Json
      /// </summary>
      public string? Info3 { get; set; }
      public string? Kategorie { get; set; }
      /// <summary>
      /// Planstunden is a plain decimal and defaults to zero, unlike the nullable dates around it.
      /// </summary>
      public decimal Planstunden { get; set; }
      public string? LieferInfoText { get; set; }
      public string? AuszufuehrendeArbeiten { get; set; }
      public DateTime? AuftragsDatum { get; set; }

      public DtoWartungInfo? Wartung { get; set; }

      public string? ExterneAuftragNr { get; set; }
      public string? MonteurName { get; set; }
      public string? InfoFuerMonteur { get; set; }
      /// <summary>
      /// These four timestamps are nullable, so each reads null until it is set.
      /// </summary>
      public DateTime? ZeitpunktUnterschriftMonteur { get; set; }
      public DateTime? ZeitpunktUnterschriftKunde { get; set; }
      public DateTime? ZeitpunktAuftragsannahme { get; set; }
      public DateTime? ZeitpunktAuftragsabschluss { get; set; }
      /// <summary>
      /// Non-nullable, so it holds the enum's default value when it is never set.
      /// </summary>
      public Vorgangsart VorgangsArt { get; set; }
   }
}
