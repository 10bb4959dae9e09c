/*
 * Extends a process reference with delivery details. Its only constructor copies the number and
 * kind from a given DtoVorgang, and passing null throws a NullReferenceException.
 */
namespace Alvedor.Api.Service.Dto.LieferscheinApp;

public class DtoVorgangDaten:DtoVorgang
{
    public DtoVorgangDaten(DtoVorgang vorgang)
    {
        VorgangsNr = vorgang.VorgangsNr;
        Vorgangsart = vorgang.Vorgangsart;
    }

    public string Lieferadresse { get; set; }
    public string Kommission { get; set; }
    public bool Direktlieferung { get; set; }
    public int? AbteilungsNr { get; set; }
}
