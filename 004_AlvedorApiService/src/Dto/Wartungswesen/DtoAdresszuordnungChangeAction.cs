/*
 * Pairs a change type with the parameters needed for one address-assignment change.
 */
using Alvedor.Api.Service.Enums.Wartungswesen;

namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoAdresszuordnungChangeAction
{
    public AdresszuordnungChangeTyp Typ { get; set; }

    public DtoAdresszuordnungChangeParameter Parameter { get; set; }
}
