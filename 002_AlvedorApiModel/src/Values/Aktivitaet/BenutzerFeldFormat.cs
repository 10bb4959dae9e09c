/*
 * Short-backed codes with a gap: 3 and 4 are not defined members.
 */
namespace Alvedor.Api.Model.Values.Aktivitaet;

public enum BenutzerFeldFormat : short
{
    Text = 0,
    Datum = 1,
    DatumUhrzeit = 2,
    
    Zahl = 5,
    ZahlNk2 = 6
}
