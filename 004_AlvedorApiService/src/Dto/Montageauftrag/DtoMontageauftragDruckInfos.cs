/*
 * Extends DtoMontageauftrag with flat print fields for an order and its plant: twenty plant
 * Benutzerfeld strings, monteur and Termin data, seven full addresses, positions, devices,
 * contracts and text fields. The same file defines a position record with its prices, a stock
 * booking record for a position, and a Vorgang key made of Art and Nummer.
 */
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Dto.Montageauftrag
{
   public class DtoMontageauftragDruckInfos : DtoMontageauftrag
   {
      /// <summary>
      /// Creates the three lists up front so callers can add items at once; the other reference
      /// properties stay null until they are set.
      /// </summary>
      public DtoMontageauftragDruckInfos()
      {
         Positionen = new List<DtoMontageauftragPosition>();
         Geraete = new List<DtoGeraet>();
         Vertraege= new List<DtoVertrag>();
      }

      public string AnlageBemerkung { get; set; }
      public string AnlageBezeichnung { get; set; }
      public string AnlageAnlagenOrt { get; set; }
      public string AnlageBrennstoffart { get; set; }
      public string AnlageSelekt { get; set; }
      /// <summary>
      /// Benutzerfeld1 to Benutzerfeld20 are flat strings, one property per number rather than a
      /// collection.
      /// </summary>
      public string AnlageBenutzerfeld1 { get; set; }
      public string AnlageBenutzerfeld2 { get; set; }
      public string AnlageBenutzerfeld3 { get; set; }
      public string AnlageBenutzerfeld4 { get; set; }
      public string AnlageBenutzerfeld5 { get; set; }
      public string AnlageBenutzerfeld6 { get; set; }
      public string AnlageBenutzerfeld7 { get; set; }
      public string AnlageBenutzerfeld8 { get; set; }
      public string AnlageBenutzerfeld9 { get; set; }
      public string AnlageBenutzerfeld10 { get; set; }
      public string AnlageBenutzerfeld11 { get; set; }
      public string AnlageBenutzerfeld12 { get; set; }
      public string AnlageBenutzerfeld13 { get; set; }
      public string AnlageBenutzerfeld14 { get; set; }
      public string AnlageBenutzerfeld15 { get; set; }
      public string AnlageBenutzerfeld16 { get; set; }
      public string AnlageBenutzerfeld17 { get; set; }
      public string AnlageBenutzerfeld18 { get; set; }
      public string AnlageBenutzerfeld19 { get; set; }
      public string AnlageBenutzerfeld20 { get; set; }
      public string ExtAuftragsNummer { get; set; }
      public string Hauptmonteur { get; set; }
      public string MonteurInklPersNr { get; set; }
      public string NaechsterTermin { get; set; }
      public string NameMonteur { get; set; }
      public string Sachbearbeiter { get; set; }
      public Allgemein.DtoAbteilung Abteilung { get; set; }
      public DtoTermin MontStrgTermin { get; set; }
      /// <summary>
      /// Seven address roles, each a full DtoAdresseKomplett from the Adressen namespace and null
      /// until assigned.
      /// </summary>
      public Adressen.DtoAdresseKomplett AdresseAnlage { get; set; }
      public Adressen.DtoAdresseKomplett AdresseEigentuemer { get; set; }
      public Adressen.DtoAdresseKomplett AdresseHausmeister { get; set; }
      public Adressen.DtoAdresseKomplett AdresseHausverwalter { get; set; }
      public Adressen.DtoAdresseKomplett AdresseMieter { get; set; }
      public Adressen.DtoAdresseKomplett AdressePaechter { get; set; }
      public Adressen.DtoAdresseKomplett AdresseRechnung { get; set; }
      /// <summary>
      /// Typed as IList so items can be added after construction; the constructor fills them with
      /// List instances.
      /// </summary>
      public IList<DtoMontageauftragPosition> Positionen { get; set; }
      public IList<DtoGeraet> Geraete { get; set; }
      public IList<DtoVertrag> Vertraege { get; set; }
      public string IntervallSelekt { get; set; }
      public string MessdatenKomplett { get; set; }
      public string Messdaten { get; set; }
      public string AuftragHistorie { get; set; }
      public string Detailbeschreibung { get; set; }
      public string Info1 { get; set; }
      public string Info2 { get; set; }
      public string Info3 { get; set; }
      public string AuftraggeberDruck { get; set; }
   }

   /// <summary>
   /// One order position for printing, with quantity, material shares, three sale prices, texts in
   /// plain and RTF form, numbering, an optional work time, values and a contract id.
   /// </summary>
   public class DtoMontageauftragPosition
   {
      public string PosKey { get; set; }
      public string Titel { get; set; }
      public decimal Menge { get; set; }
      public string Einheit { get; set; }
      /// <summary>
      /// Materialanteil comes in a net form and a second form; both are plain decimals that default
      /// to zero.
      /// </summary>
      public decimal MaterialanteilNetto { get; set; }
      public decimal Materialanteil { get; set; }
      public decimal PreisEinheit { get; set; }
      public decimal Einzelpreis { get; set; }
      public decimal Verkaufspreis1 { get; set; }
      public decimal Verkaufspreis2 { get; set; }
      public decimal Verkaufspreis3 { get; set; }
      public string ArtNr { get; set; }
      public string Kurztext1 { get; set; }
      public string Kurztext2 { get; set; }
      public string Positionsart { get; set; }
      public string Langtext { get; set; }
      public string LangtextRtf { get; set; }

      public string PosNr { get; set; }
      public string PosUnr { get; set; }

      /// <summary>
      /// Defaults to null explicitly, so an unset work time stays distinct from zero.
      /// </summary>
      public decimal? PosArbeitszeit { get; set; } = null;

      public string PosInfotext { get; set; }
      public string Seriennummer { get; set; }

      public decimal? WertMaterial { get; set; }
      public decimal? WertLohn { get; set; }
      /// <summary>
      /// Kostenart is a nullable decimal here, while DtoMobilerMonteurPosition uses int?, so
      /// mapping between the two needs a conversion.
      /// </summary>
      public decimal? Kostenart { get; set; }

      public int? VertragId { get; set; }
   }

   /// <summary>
   /// Describes one stock booking for a position, referenced by Positionkey and
   /// Montageauftragsnummer, with a Buchungsart, a quantity, and an optional Baustellenlager
   /// receipt and booking id.
   /// </summary>
   public class DtoMontageauftragPositionLager
   {
      public long? Id { get; set; }
      public string Positionkey { get; set; }
      public string Montageauftragsnummer { get; set; }
      public Model.Values.Montageauftrag.MontJournPosLagerBuchungsArt Buchungsart { get; set; }
      public decimal Buchungsmenge { get; set; }
      public string Baustellenlagerbeleg { get; set; }
      public int? BaustellenlagerBuchungsid { get; set; }
      public string Bemerkung { get; set; }
   }
   
   /// <summary>
   /// Identifies a Vorgang by its Vorgangsart and its Nummer.
   /// </summary>
   public class DtoVorgang
   {
      public Model.Values.Montageauftrag.Vorgangsart Art { get; set; }
      public string Nummer { get; set; }
      
   }
}
