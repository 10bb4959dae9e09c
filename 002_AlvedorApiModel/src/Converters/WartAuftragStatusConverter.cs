/*
 * Converts WartAuftragStatus to and from the digit strings "0" to "6" for EF Core. The seven named
 * states map one-to-one in both directions. Unknown values fall back to Angebot and "0", so a
 * stored "9" is read as Angebot and written back as "0".
 */
using Alvedor.Api.Model.Values;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Alvedor.Api.Model.Converters;

public class WartAuftragStatusConverter : ValueConverter<WartAuftragStatus, string>
{
    /// <summary>
    /// The first lambda converts on write (enum to string), the second on read.
    /// </summary>
    public WartAuftragStatusConverter():base(
        a=> ConvertFromWartAuftragStatus(a),
        s=>ConvertToWartAuftragStatus(s))
    {   
    }
    /// <summary>
    /// Any unlisted string, including "9" or "", reads as Angebot, so it cannot be told apart from
    /// a stored "0".
    /// </summary>
    private static WartAuftragStatus ConvertToWartAuftragStatus(string status)
    {
        return status switch
        {
            "0" => WartAuftragStatus.Angebot,
            "1" => WartAuftragStatus.Angelegt,
            "2" => WartAuftragStatus.AuftragGedruckt,
            "3" => WartAuftragStatus.PositionenAngelegt,
            "4" => WartAuftragStatus.RechnungFreigegeben,
            "5" => WartAuftragStatus.RechnungGedruckt,
            "6" => WartAuftragStatus.OhneRechnungAbgeschlossen,
            _ => WartAuftragStatus.Angebot,
        };
    }
    /// <summary>
    /// Any enum value not listed, such as an undefined integer cast to WartAuftragStatus, is
    /// written as "0", the same code as Angebot.
    /// </summary>
    private static string ConvertFromWartAuftragStatus(WartAuftragStatus wartAuftragStatus)
    {
        return wartAuftragStatus switch
        {
            WartAuftragStatus.Angebot => "0",
            WartAuftragStatus.Angelegt => "1",
            WartAuftragStatus.AuftragGedruckt => "2",
            WartAuftragStatus.PositionenAngelegt => "3",
            WartAuftragStatus.RechnungFreigegeben => "4",
            WartAuftragStatus.RechnungGedruckt => "5",
            WartAuftragStatus.OhneRechnungAbgeschlossen => "6",
            _ => "0",
        };
    }
}
