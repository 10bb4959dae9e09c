using System.Linq;
using Alvedor.Api.Service.Dto;

namespace Alvedor.Api.Service.Extensions;

internal static class DtoSmsExtensions
{
    /// <summary>
    /// Die Empfängernummer international: nur Ziffern, "+" wird zu "00", eine nationale Nummer ("0…") erhält die Ländervorwahl (z. B. "0049").
    /// </summary>
    public static string NormalizeEmpfaenger(this DtoSms sms, string laendervorwahl)
    {
        var nummer = (sms.Nummer ?? string.Empty).Trim();
        var ziffern = new string(nummer.Where(char.IsDigit).ToArray());
        if (nummer.StartsWith('+'))
        {
            return "00" + ziffern;
        }

        // Example: "0171 234" with "0049" gives "0049171234". A number starting with "00" is kept,
        // and an empty number gives "".
        return ziffern.StartsWith('0') && !ziffern.StartsWith("00") ? laendervorwahl + ziffern[1..] : ziffern;
    }
}
