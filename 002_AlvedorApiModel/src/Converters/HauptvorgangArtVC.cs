using Alvedor.Api.Model.Values;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Alvedor.Api.Model.Converters
{
    public class HauptvorgangArtConverter : ValueConverter<HauptvorgangArt?, string>
    {
        public HauptvorgangArtConverter()
            : base(a => ConvertFromVorgangArt(a),
                s => ConvertToAktiveRueckmeldungArt(s))
        {
        }

        private static string ConvertFromVorgangArt(HauptvorgangArt? art) =>
            art switch
            {
                HauptvorgangArt.Regie => "K",
                HauptvorgangArt.Projekt => "P",
                HauptvorgangArt.Wartung => "W",
                _ => string.Empty
            };

        private static HauptvorgangArt ConvertToAktiveRueckmeldungArt(string s) => s switch
        {
            "K" => HauptvorgangArt.Regie,
            "P" => HauptvorgangArt.Projekt,
            "W" => HauptvorgangArt.Wartung,
            _ => HauptvorgangArt.Regie
        };

    }
}
