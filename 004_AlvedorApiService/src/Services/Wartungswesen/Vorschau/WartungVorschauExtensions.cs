using System.Globalization;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen.Vorschau;

namespace Alvedor.Api.Service.Services.Wartungswesen.Vorschau;

/// <summary>
/// Rechnungszyklus eines Wartungsvertrags (WartungVertraege.Rechnungszyklus): die Länge des Zyklus in Monaten
/// (wie DtoVertrag.RechnungszyklusInMonaten).
/// </summary>
internal static class Wartungsvertragsrechnungsturnus
{
    public const int Monatlich = 1;
    public const int Zweimonatlich = 2;
    public const int Quartalweise = 3;
    public const int Halbjaehrlich = 6;
}

/// <summary>
/// Ob ein Wartungstermin (Intervall) bzw. ein Wartungsauftrag in einen Monat der Vorschau fällt.
/// </summary>
internal static class WartungVorschauExtensions
{
    /// <summary>
    /// Termin nach Monaten: ein Intervall (<see cref="IntervallArt.EinIntervall"/>) fällt in den Monat <c>MonatKw</c> des Jahres <c>WartungsJahr</c>;
    /// alle x Monate (<see cref="IntervallArt.MonatIntervall"/>) ab dem Monat <c>MonatKw</c> (des Jahres <c>WartungsJahr</c>, wenn gesetzt) jeden
    /// <c>Interval</c>-ten Monat.
    /// </summary>
    public static bool BestimmeMonatsTerminInMonat(this DtoWartungVorschauTermin termin, DateTime monatDatum)
    {
        // A month outside 1..12 never matches, whatever the interval type.
        if (termin.MonatKw is not (>= 1 and <= 12))
        {
            return false;
        }

        switch (termin.IntervallArt)
        {
            case IntervallArt.EinIntervall:
                return termin.WartungsJahr == monatDatum.Year && termin.MonatKw == monatDatum.Month;

            case IntervallArt.MonatIntervall:
                if (termin.Interval is not (> 0 and <= 12))
                {
                    return false;
                }

                if (termin.WartungsJahr is > 0)
                {
                    // Distance in months from the start month. Example: start 11/2023 with
                    // Interval 3 gives 3 for 02/2024, which matches, and 4 for 03/2024, which does
                    // not. Months before the start never match.
                    var abstand = (monatDatum.Year * 12 + monatDatum.Month) - (termin.WartungsJahr.Value * 12 + termin.MonatKw.Value);
                    return abstand >= 0 && abstand % termin.Interval.Value == 0;
                }

                // Without a year the pattern repeats in every calendar year. Adding Interval turns
                // C#'s negative remainder non-negative: with start 11 and Interval 3, month 2
                // gives -9 and matches, while month 3 gives -8, then 1, and does not.
                var abstandImJahr = monatDatum.Month - termin.MonatKw.Value;
                return (abstandImJahr % termin.Interval.Value + termin.Interval.Value) % termin.Interval.Value == 0;

            default:
                return false;
        }
    }

    /// <summary>
    /// Termin nach Kalenderwochen (<see cref="IntervallArt.WochenIntervall"/>): ab der Kalenderwoche <c>MonatKw</c> (des Jahres <c>WartungsJahr</c>,
    /// sonst des Jahres des Monats) jede <c>Interval</c>-te Woche; er fällt in den Monat, wenn der Montag einer dieser Wochen im Monat liegt.
    /// </summary>
    public static bool BestimmeMonatsTerminInKalenderwoche(this DtoWartungVorschauTermin termin, DateTime monatDatum)
    {
        if (termin.IntervallArt != IntervallArt.WochenIntervall || termin.Interval is not > 0 || termin.MonatKw is not (>= 1 and <= 53))
        {
            return false;
        }

        var startJahr = termin.WartungsJahr is > 0 ? termin.WartungsJahr.Value : monatDatum.Year;
        // Week 53 is clamped to the last ISO week of a year that has only 52 weeks.
        var start = ISOWeek.ToDateTime(startJahr, Math.Min(termin.MonatKw.Value, ISOWeek.GetWeeksInYear(startJahr)), DayOfWeek.Monday);

        var monatsAnfang = new DateTime(monatDatum.Year, monatDatum.Month, 1);
        var monatsEnde = monatsAnfang.AddMonths(1);
        if (monatsEnde <= start)
        {
            return false;
        }

        var schritt = termin.Interval.Value * 7;
        // Rounds the gap up to a multiple of the step. Example: Interval 2 means 14 days; if the
        // month starts 20 days after start, (20+13)/14*14 = 28, so the first date is start plus 28
        // days.
        var tage = (monatsAnfang - start).Days;
        // erster Termin am oder nach dem Monatsanfang
        var ersterTermin = tage <= 0 ? start : start.AddDays((tage + schritt - 1) / schritt * schritt);
        return ersterTermin >= monatsAnfang && ersterTermin < monatsEnde;
    }

    /// <summary>Ob der Auftrag im Monat ausgeführt wird (wurde).</summary>
    public static bool AuftragInMonat(this DtoWartungVorschauAuftrag auftrag, DateTime monatDatum)
        => auftrag.AusfuehrungDatum is { } datum && datum.Year == monatDatum.Year && datum.Month == monatDatum.Month;
}
