/*
 * Codes 0 to 3 and 9 match ArbeitszeitVorgangsart from Projekt to Sonstiges, and 100 to 103 form a
 * separate block that the Sonstige aliases reuse.
 */
namespace Alvedor.Api.Model.Values.Zeiterfassung;

public enum ZeitkontoEintragArt
{
    //Vorgangsart
    Projekt = 0,
    Regie = 1,
    Wartungsanlage = 2,
    Wartungsauftrag = 3,
    Sonstiges = 9,

    //Abwesenheistgründe
    Urlaub = 100,
    Krank = 101,
    Schule = 102,
    Gleitzeit = 103,
    // Namen der Aufrufer (004, Zeitkonto-Lookup)
    Wartung = Wartungsauftrag,
    WartungAnlage = Wartungsanlage,
    SonstigeZuschlaege = Sonstiges,
    SonstigeU = Urlaub,
    SonstigeK = Krank,
    SonstigeS = Schule,
    SonstigeEZ = Gleitzeit,
}
