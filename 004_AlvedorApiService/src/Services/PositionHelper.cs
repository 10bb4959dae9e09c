/*
 * Computes zero-padded position numbers and builds position keys. Callers keep a list of
 * title/highest-number pairs, ask for the next number of a title, then write it back with
 * UpdatePositionsNummer so the next request continues from it.
 */
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Services.Contracts;
using System.Text.RegularExpressions;

namespace Alvedor.Api.Service.Services;

internal class PositionHelper : IPositionHelper
{
    /// <summary>
    /// Non-digits are stripped, the rest is incremented and padded to the stripped length, e.g.
    /// "P012" gives "013"; "999" gives "1000" since the zeros only set a minimum width. Unparseable
    /// digits count as 0, so "ABC" yields "1".
    /// </summary>
    public string GetNextPositionsNummer(string letztePositionsNummer)
    {
        if (letztePositionsNummer == null)
        {
            return "001";
        }

        letztePositionsNummer = Regex.Replace(letztePositionsNummer, "[^0-9]", "");

        if (!int.TryParse(letztePositionsNummer, out int letztePos))
        {
            letztePos = 0;
        }

        letztePos++;

        return letztePos.ToString(new string('0', letztePositionsNummer.Length));
    }

    /// <summary>
    /// With no entry for the title the lookup yields null, so numbering starts at "001".
    /// </summary>
    public string GetNextPositionsNummer(string titel, IEnumerable<DtoTitelMaxPosNr> titelMitMaxPosnummer)
    {
        string letztePositionsNummer = titelMitMaxPosnummer.Where(t => t.Titel == titel)
                                                            .Select(t => t.MaxPosNr)
                                                            .FirstOrDefault();

        return GetNextPositionsNummer(letztePositionsNummer);
    }

    /// <summary>
    /// Updates the first entry with this title or appends one, mutating the caller's list.
    /// </summary>
    public void UpdatePositionsNummer(string titel, List<DtoTitelMaxPosNr> titelMitMaxPosnummer, string neuePosNr)
    {
        if (!titelMitMaxPosnummer.Any())
        {
            titelMitMaxPosnummer.Add(new DtoTitelMaxPosNr { Titel = titel, MaxPosNr = neuePosNr });
            return;
        }

        DtoTitelMaxPosNr eintrag = titelMitMaxPosnummer.FirstOrDefault(t => t.Titel == titel);

        if (eintrag == null)
        {
            titelMitMaxPosnummer.Add(new DtoTitelMaxPosNr { Titel = titel, MaxPosNr = neuePosNr });
            return;
        }

        eintrag.MaxPosNr = neuePosNr;
    }

    /// <summary>
    /// Example: "V1", "02", "003", "1" gives "V1", 13 spaces, then "02.003.1"; without a title the
    /// position follows the padding undotted.
    /// </summary>
    public string CreateNewPoskey(string titel, string posNr, string posUnNr, string vorgangsnummer)
    {
        string result = vorgangsnummer.PadRight(15, ' ');

        if (!string.IsNullOrEmpty(titel))
        {
            result += titel;

            if (!string.IsNullOrEmpty(posNr))
            {
                result += "." + posNr;
            }
        }
        else if (!string.IsNullOrEmpty(posNr))
        {
            if (!string.IsNullOrEmpty(titel))
            {
                result += "." + posNr;
            }
            else
            {
                result += posNr;
            }
        }

        if (!string.IsNullOrEmpty(posUnNr))
        {
            result += "." + posUnNr;
        }

        return result;
    }
}
