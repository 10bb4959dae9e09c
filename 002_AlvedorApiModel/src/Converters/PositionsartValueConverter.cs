/*
 * Maps Positionsart to the one-letter codes T, P, B and Z and back. Unlike the other enum
 * converters, it has no fallback in either direction: an undefined enum value or an unknown column
 * string throws ArgumentOutOfRangeException.
 */
using System;
using Alvedor.Api.Model.Values;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Alvedor.Api.Model.Converters
{
    public class PositionsartValueConverter :ValueConverter<Positionsart, string>
    {
        public PositionsartValueConverter()
            : base(a => ConvertFromPositionsart(a), s => ConvertToPositionsart(s))
        {
        }

        /// <summary>
        /// TextPosition is stored as B rather than a letter taken from its name.
        /// </summary>
        private static string ConvertFromPositionsart(Positionsart art) => art switch
        {
            Positionsart.Titel => "T",
            Positionsart.Position => "P",
            Positionsart.TextPosition => "B",
            Positionsart.Zuschlag => "Z",
            _ => throw new ArgumentOutOfRangeException(nameof(art), art, "Positionsart nicht konvertierbar")
        };

        /// <summary>
        /// An empty or null column value matches no case and throws as well.
        /// </summary>
        private static Positionsart ConvertToPositionsart(string POSSAKZ) => POSSAKZ switch
        {
            "T" => Positionsart.Titel,
            "P" => Positionsart.Position,
            "B" => Positionsart.TextPosition,
            "Z" => Positionsart.Zuschlag,
            _ => throw new ArgumentOutOfRangeException(nameof(POSSAKZ), POSSAKZ, "Positionsart Wert nicht konvertierbar")
        };
    }
}
