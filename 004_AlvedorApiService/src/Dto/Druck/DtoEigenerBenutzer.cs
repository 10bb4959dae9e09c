/*
 * Pairs a login abbreviation with the matching user's address details.
 */
using Alvedor.Api.Service.Dto.Adressen;

namespace Alvedor.Api.Service.Dto.Druck;

public class DtoEigenerBenutzer
{
    public string Anmeldekuerzel { get; set; }
    public DtoAdresseDetails BenutzerAdresse { get; set; }
}
