namespace Alvedor.Api.Service.Security.LicenseConnect.Model;

/// <summary>
/// Der Lizenznehmer.
/// </summary>
public class Customer
{
    /// <summary>
    /// Only City is mapped; other child elements of Customer are ignored when deserializing.
    /// </summary>
    public string City { get; set; }
}
