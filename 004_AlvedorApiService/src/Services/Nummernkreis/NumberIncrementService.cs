/*
 * Computes the next key in a number range by splitting off a prefix, parsing and incrementing the
 * trailing digits, and zero-padding them back to their previous width.
 */
using Alvedor.Api.Service.Services.Nummernkreis.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Shared.Exceptions.Configuration;
namespace Alvedor.Api.Service.Services.Nummernkreis;

internal class NumberIncrementService : INumberIncrementService
{
	public string InkrementKey(string key, int laengeNummerischerAnteil)
	{
		var nummerischesPraefix = key[..(key.Length - laengeNummerischerAnteil)];
		string numericString;
		if (int.TryParse(key, out _))
		{
			numericString = key[(key.Length - laengeNummerischerAnteil)..];
		}
		else
		{
			// Example: "AB0042" with 4 digits gives prefix "AB" and digits "0042", which become
			// "AB0043".
			numericString = string.IsNullOrEmpty(nummerischesPraefix) ? key : key.Replace(nummerischesPraefix, "");
		}
		var lastValue = int.Parse(numericString);
		var valueAfterIncrement = lastValue + 1;
		// "AB9999" with 4 digits would need 10000, which has five digits, so the range is reported
		// as full instead of the key being widened.
		if (valueAfterIncrement.ToString().Length > laengeNummerischerAnteil)
		{
			throw new AlvedorServerConfigurationException("Nummernkreis ist voll.");
		}
		var format = new string('0', numericString.Length);
		var naechsteNummer = nummerischesPraefix + string.Format("{0:" + format + "}", valueAfterIncrement);
		return naechsteNummer;
	}
}
