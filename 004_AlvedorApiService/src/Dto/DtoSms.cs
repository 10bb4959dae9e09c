/*
 * Describes one SMS: the number, the text, and an optional alternative sender that defaults to
 * null.
 */
namespace Alvedor.Api.Service.Dto;

public class DtoSms
{
    public string Nummer { get; set; }

    public string Nachricht { get; set; }

    public string AbweichenderAbsender { get; set; } = null;
}
