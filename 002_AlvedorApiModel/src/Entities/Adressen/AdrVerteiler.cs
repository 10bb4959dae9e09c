namespace Alvedor.Api.Model.Entities.Adressen
{
    /// <summary>
    /// Named distribution list, referenced by AdrAdressVerteiler.VerteilerId.
    /// </summary>
    public class AdrVerteiler
    {
        public int VerteilerId { get; set; }
        public string? Verteiler { get; set; }
    }
}
