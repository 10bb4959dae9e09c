/*
 * Basic device record with a number, a name, a second short text and a flag for taking part in the
 * calendar.
 */
namespace Alvedor.Api.Service.Dto.Geraet;

public class DtoGeraet
{
    public string Nummer { get; set; }
    public string Name { get; set; }
    public string Kurztext2 { get; set; }
    public bool Kalenderteilnehmer { get; set; }
}
