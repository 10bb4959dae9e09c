/*
 * Bank lookup value with name and BIC. BankId starts at -1 and serves as IMinusOneToNull.Id,
 * narrowed to int on set.
 */
using Alvedor.Api.Service.Serialization;

namespace Alvedor.Api.Service.Dto.Adressen;

public class DtoBank : IMinusOneToNull
{
    public string Bank { get; set; }
    public string Bic { get; set; }

    public int BankId { get; set; } = -1;

    long IMinusOneToNull.Id { get => BankId; set => BankId = (int)value; }
}
