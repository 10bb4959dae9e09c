/*
 * Links an AnlagenNr of a given Anlagenart to an address through AdrNrGes, to a role through
 * RolleId and, optionally, to a contact through AnsprechpartnerId, with each key paired with its
 * navigation property. WartungAdresszuordnungenWartungAnlage,
 * WartungAdresszuordnungenGruppenanlage and WartungAdresszuordnungenRahmenanlage derive from it,
 * and each adds a typed Anlage reference.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Model.Entities.Wartungswesen;

public partial class WartungAdresszuordnungen
{
    public int Id { get; set; }

    public string AnlagenNr { get; set; } = null!;

    public Anlagenart Anlagenart { get; set; }

    public string AdrNrGes { get; set; } = null!;

    public AdrAdressen Adresse { get; set; } = null!;

    public int RolleId { get; set; }

    public WartungAdresszuordnungArten Rolle { get; set; } = null!;

    public long? AnsprechpartnerId { get; set; }

    public AdrAnsprechpartner? Ansprechpartner { get; set; } = null!;

    public WartungAdresszuordnungen()
    {
    }

}
