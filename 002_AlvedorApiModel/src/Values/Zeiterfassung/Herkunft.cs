namespace Alvedor.Api.Model.Values.Zeiterfassung;

/// <summary>
/// Values 1 to 4 are all taken, and Mpa and Ausloesung share 2.
/// </summary>
public enum ZeitAppHerkunft
{
    NichtDefiniert = 0,
    SelbstErfasst = 1,
    Huckepack = 3,
    MobMonteurV2=4,
    // Namen der Aufrufer (004/006)
    Direkt = SelbstErfasst,
    IndirektUeberMontMeldungen = Huckepack,
    MobilerMonteurV2 = MobMonteurV2,
    // Namen der Aufrufer (004, Zeiterfassung)
    Mpa = 2, // Tagesabschluss (Zeiterfassungs-App): der freie Wert zwischen SelbstErfasst und Huckepack
    Ausloesung = Mpa,
}
