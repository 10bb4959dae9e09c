/*
 * Process reference made of a kind plus one or two numbers.
 */
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Dto.Aktivitaeten;

public class DtoVorgang
{
    public AktivitaetVorgangsart Vorgang { get; set; }
    public string VorgangNummer { get; set; }
    public string VorgangNummer2 { get; set; }
}
