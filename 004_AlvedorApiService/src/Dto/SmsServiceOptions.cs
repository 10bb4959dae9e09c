namespace Alvedor.Api.Service.Dto;

/// <summary>
/// The default uses the 00 form; the + form would be "+49".
/// </summary>
public class SmsServiceOptions
{
    /// <summary>
    /// "00" oder "+" als Vorwahl für Deutschland
    /// </summary>
    public string Laendervorwahl { get; set; } = "0049";
}
