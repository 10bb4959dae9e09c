/*
 * Salutation lookup value. AnredeId starts at -1 and is exposed as IMinusOneToNull.Id, and the
 * setter narrows the long value to int.
 */
using Alvedor.Api.Service.Serialization;

namespace Alvedor.Api.Service.Dto.Adressen;

public class DtoAnrede : IMinusOneToNull
{
    public string Anrede { get; set; }
    public int? BriefAnredeId { get; set; }

    public int AnredeId { get; set; } = -1;

    long IMinusOneToNull.Id { get => AnredeId; set => AnredeId = (int)value; }
}
