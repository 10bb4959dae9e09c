/*
 * Links one address, given both as the AdrNrGes string and as an AdrAdressen object, to an
 * activity, with an optional remark on that link.
 */
using Alvedor.Api.Model.Entities.Adressen;

namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowAdressen : IZuAktivitaetGehoerend
{
    public int AdressId { get; set; }
    public int? AktivitaetenId { get; set; }
    public WflowAktivitaeten? Aktivitaet { get; set; }
    public string AdrNrGes { get; set; }
    public AdrAdressen? Adresse { get; set; }
    public string? Bemerkung { get; set; }
}
