/*
 * Holds the parameters of an address-assignment change: the current role, the previous role, and a
 * complete assignment used when one is newly created.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoAdresszuordnungChangeParameter
{
    public string AdrNrGes { get; set; }

    public long? AnsprechpartnerId { get; set; }

    public DtoAdresszuordnungArt Rolle { get; set; }

    public DtoAdresszuordnungArt RollePrevious { get; set; }

    public DtoAdresszuordnung ZuordnungNeuanlage { get; set; }
}
