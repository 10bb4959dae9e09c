/*
 * Models order positions for the mobile app as one base class and four subclasses, each fixing
 * Positionsart in its constructor. The base property is virtual and get-only, with Artikel as its
 * default. Each subclass overrides it with its own get-only auto property, which its constructor
 * may assign, so reading Positionsart through a base reference yields the subclass value.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Montageauftrag;

namespace Alvedor.Api.Service.Dto.MobilerMonteur;

public class DtoMobilerMonteurPositionBase
{
   public string? PosKey { get; set; } // Schlüsselproperty
   public string? Positionsnummer { get; set; }
   public string? PosUNr { get; set; }
   public string? PosTitel { get; set; }
   public string? Kurztext1 { get; set; }
   public string? Kurztext2 { get; set; }
   public string? Langtext { get; set; }
   public virtual Positionsart Positionsart { get; } = Positionsart.Artikel;
}

/// <summary>
/// GetArtikelNummerForDb pads or cuts Katalog to exactly four characters and prepends it. With
/// Katalog "AB" and Artikelnummer "123" it gives "AB  123"; with Katalog "ABCDE" it gives
/// "ABCD123". A null or empty Katalog returns Artikelnummer unchanged, including null.
/// </summary>
public class DtoMobilerMonteurPosition : DtoMobilerMonteurPositionBase
{
   public DtoMobilerMonteurPosition()
   {
      Positionsart = Positionsart.Artikel;
   }

   public override Positionsart Positionsart{ get; }
   public PosPositionKennzeichen PositionKennzeichen { get; set; }
   public decimal Menge { get; set; }
   public string? Einheit { get; set; }
   public string? Artikelnummer { get; set; }
   public string? Katalog { get; set; }
   public int? Kostenart { get; set; }
   public decimal Einzelpreis { get; set; }
   public decimal Gesamtpreis { get; set; }

   /// <summary>Artikelnummer wie in MontJournPos.PosArtNr gespeichert: 4 Zeichen Katalog, dann die Artikelnummer.</summary>
   public string? GetArtikelNummerForDb() => string.IsNullOrEmpty(Katalog) ? Artikelnummer : Katalog.PadRight(4).Substring(0, 4) + Artikelnummer;
}

public class DtoMobilerMonteurTitel : DtoMobilerMonteurPositionBase
{
   public DtoMobilerMonteurTitel()
   {
      Positionsart = Positionsart.Titel;
   }

   public override Positionsart Positionsart{ get; }

   public PosTitelKennzeichen TitelKennzeichen { get; set; }
}

public class DtoMobilerMonteurTextposition : DtoMobilerMonteurPositionBase
{
   /// <summary>
   /// Überführt Infotext-Positionen in Textpositionen.
   /// Textpositionen können im mob. MA als Infotext genutzt werden.
   /// </summary>
   public DtoMobilerMonteurTextposition()
   {
      Positionsart = Positionsart.Text;
   }

   public override Positionsart Positionsart{ get; }

   public PosTextKennzeichen TextKennzeichen { get; set; }
}

public class DtoMobilerMonteurZuschlag : DtoMobilerMonteurPositionBase
{
   public DtoMobilerMonteurZuschlag()
   {
      // Zuschlag adds no fields beyond the base; only its Positionsart differs.
      Positionsart = Positionsart.Zuschlag;
   }
   
   public override Positionsart Positionsart{ get; }
}
