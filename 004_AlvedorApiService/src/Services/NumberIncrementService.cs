/*
 * Increments the numeric tail of a key while keeping its prefix and zero-padded width, and throws
 * once the next number needs more digits than the tail.
 */
using System;
using Alvedor.Api.Service.Services.Contracts;

namespace Alvedor.Api.Service.Services
{
    internal class NumberIncrementService : INumberIncrementService
    {
        public string InkrementKey(string key, int laengeNummerischerAnteil)
        {
            var laengeNachkomma = laengeNummerischerAnteil;
            // For "AB0099" with length 4, the prefix is "AB" and the tail is "0099". An empty
            // prefix makes the whole key the number.
            var vorkommastellen = key.Substring(0, key.Length - laengeNachkomma);
            var nachkommastellen = !String.IsNullOrEmpty(vorkommastellen) ? key.Substring(vorkommastellen.Length) : key;
            var nummerischerWert = Int32.Parse(nachkommastellen);

            //Fehler, wird hier geprüft, damit der Nummernkreis auf jeden Fall ausreicht!!
            if ($"{nummerischerWert + 1}".Length > laengeNachkomma)
            {
                throw new InvalidOperationException("Nummernkreis ist voll.");
            }
            var dummyFormat = new string('0', nachkommastellen.Length);
            // Formatting 100 with "0000" gives "AB0100", whereas "AB9999" would have thrown above.
            var result = vorkommastellen + String.Format($"{{0:{dummyFormat}}}", ++nummerischerWert);
            return result;
        }
    }
}
