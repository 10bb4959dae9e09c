namespace Alvedor.Api.Model.Values.Artikel;

/// <summary>
/// Stored as short. An unset value is 0, which is EinzelArtikel and is aliased by Einzeln. The
/// values 5 and 6 must stay above the range 0 to 4.
/// </summary>
public enum Bezugart : short
{
    //Auswahl in Archiverstellung - Drucklisten (Einzelpositionsbezogener Ausdruck)
    // Originalwert
    EinzelArtikel = 0,
    VonBis = 1,
    Kostenarten = 2,
    Katalogseiten = 3,
    Rabattgruppen = 4,

    //Gibt es im Original nicht, für Kassenbon wird es vergeben
    // jedoch verwendet die Archiverstellung bei Automatischen DruckV2 eine höhere ID, falls es dazu einen Unterbericht gibt
    // ist aber auch auf VonBis gemappt
    WarenhauptWarengruppen = 5,
    
    //gibt es auch nicht, wird vergeben, wird auf EinzelArtikel gemappt
    Matchcode = 6,

    // Name der Aufrufer (004, Artikelverzeichnis)
    Einzeln = EinzelArtikel
}
