/*
 * Names an app and a licence count for a licence increase.
 */
namespace Alvedor.Api.Service.Dto.Lizenzierung;

public class DtoLizenzErhoehen
{
    public string AppName { get; set; }
    public int Anzahl { get; set; }
}
