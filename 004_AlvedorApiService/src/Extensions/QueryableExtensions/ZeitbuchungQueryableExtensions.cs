using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Service.Extensions.QueryableExtensions;

/// <summary>
/// Arbeitszeiten cover whole days, from von up to and including the bis day. Termine of Projekt,
/// Regie or Wartung orders whose order status is NochNichtEingegangen are dropped unless booking on
/// them is allowed; all other types always pass. The next Termin also counts an open-ended Termin,
/// but only if it starts on the start day. With no match, MinAsync yields null.
/// </summary>
internal static class ZeitbuchungQueryableExtensions
{
    /// <summary>
    /// Lädt die Buchungen der Stundenerfassung (Arbeitszeit) des Personals im Zeitraum als Zeitbuchungen.
    /// </summary>
    /// <param name="nurSonstige">Nur Buchungen ohne Vorgang (die Vorgangsbuchungen lädt der Aufrufer je Vorgangsart).</param>
    public static Task<List<DtoZeitbuchung>> LadeZeitbuchungenAsync<T>(this IQueryable<T> arbeitszeiten, DateTime von, DateTime bis,
        int personalnummer, IConfigurationProvider mapper, bool nurSonstige = false) where T : Arbeitszeit
        => arbeitszeiten
            .Where(a => a.PersonalNr == personalnummer)
            .Where(a => a.Datum >= von.Date && a.Datum < bis.Date.AddDays(1d))
            .Where(a => !nurSonstige || a.VorgangsArt == ArbeitszeitVorgangsart.Sonstiges)
            .ProjectTo<DtoZeitbuchung>(mapper)
            .ToListAsync();

    /// <summary>
    /// Termine von Vorgängen, die noch nicht eingegangen sind, fallen weg, außer die Buchung auf sie ist erlaubt.
    /// </summary>
    public static IQueryable<MontStrgTermine> WhereBuchungAufNichtEingegangeneVorgaenge(this IQueryable<MontStrgTermine> query, bool buchungAufNochNichtEingegangene)
        => buchungAufNochNichtEingegangene
            ? query
            : query.Where(v =>
                (v.Typ == TerminTyp.Projekt && ((MontStrgTermineProjekt)v).Projekt!.AuftragStatus != ProjektHauptstatus.NochNichtEingegangen) ||
                (v.Typ == TerminTyp.Regie && ((MontStrgTermineRegie)v).Regie!.AuftragStatus != RegieHauptStatus.NochNichtEingegangen) ||
                (v.Typ == TerminTyp.Wartung && ((MontStrgTermineWartungsAuftragV2)v).WartungAuftragV2!.AuftragStatus != RegieHauptStatus.NochNichtEingegangen) ||
                (v.Typ != TerminTyp.Projekt && v.Typ != TerminTyp.Regie && v.Typ != TerminTyp.Wartung));

    /// <summary>Termine von Wartungsaufträgen nur, wenn ihr Terminstatus gesetzt ist; Termine anderer Vorgänge immer.</summary>
    public static IQueryable<MontStrgTermine> WhereVorgaengeWartungTerminStatusGesetzt(this IQueryable<MontStrgTermine> query)
        => query.Where(v => v.Typ != TerminTyp.Wartung || (v.Status != null && v.Status != TerminStatus.NichtDefiniert));

    /// <summary>
    /// Beginn des nächsten, noch nicht beendeten Termins ab <paramref name="von"/>, an dem der Benutzer oder Mitarbeiter teilnimmt
    /// (null, wenn es keinen gibt); <paramref name="bis"/> ist das Ende des Starttags.
    /// </summary>
    public static Task<DateTime?> WhereNaechsterTerminFuerVorgaenge(this IQueryable<MontStrgTermine> query, DateTime von, DateTime bis,
        string anmeldekuerzel, int personalnummer)
        => query
            .WhereIstTerminTeilnehmer(anmeldekuerzel, personalnummer)
            .Where(t => t.TerminBis > von || (t.TerminBis == null && t.TerminVon >= von && t.TerminVon < bis))
            .MinAsync(t => t.TerminVon);
}
