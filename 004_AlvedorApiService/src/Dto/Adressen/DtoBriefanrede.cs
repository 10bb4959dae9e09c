/*
 * Letter-salutation lookup value. BriefAnredeId starts at -1 and serves as IMinusOneToNull.Id,
 * narrowed to int.
 */
using Alvedor.Api.Service.Serialization;

namespace Alvedor.Api.Service.Dto.Adressen;

public class DtoBriefanrede : IMinusOneToNull
{
    public string Briefanrede { get; set; }

    public int BriefAnredeId { get; set; } = -1;

    long IMinusOneToNull.Id { get => BriefAnredeId; set => BriefAnredeId = (int)value; }
}
