/*
 * Short filter keys for the special search, where VertragNummer reuses "vnr", the same text as
 * Vorgangssuche.FilterType.Vorgangsnummer.
 */
namespace Alvedor.Api.Service.Enums.Wartungswesen.Spezialsuche
{
    public static class FilterType
    {
        public const string GeraetBaujahr = "gbj";
        public const string SeriennummerAlvedorIntern = "sn";
        public const string AuftragspositionFunktionstext = "pfkt";
        public const string VertragNummer = "vnr";
    }
}
