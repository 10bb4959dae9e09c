/*
 * Links an address, with an optional contact person, to a facility identified by number and
 * Anlagenart. The link is made under a role, and a flag marks the primary link.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Adressen;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoAdresszuordnung
{
    /// <summary>
    /// Nullable, so an assignment can exist without an id.
    /// </summary>
    public int? Id { get; set; }

    public string AnlagenNr { get; set; }

    public Anlagenart Anlagenart { get; set; }

    public DtoAdresse Adresse { get; set; }

    public DtoAdresszuordnungArt Rolle { get; set; }

    public bool Primaer { get; set; }

    public long? AnsprechpartnerId { get; set; }

    public DtoAnsprechpartnerBase Ansprechpartner { get; set; }
}
