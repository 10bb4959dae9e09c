/*
 * Plain data record with a non-nullable integer Id, timestamp and integer Art, plus a nullable
 * second DateTime and nullable strings, and no logic of its own.
 */
using System;

namespace Alvedor.Api.Model.Entities.Journal;

public class GoBDProtokoll
{
    public int Id { get; set; }

    /// <summary>
    /// Non-nullable, so an instance whose Zeitstempel is never set reads DateTime.MinValue here,
    /// unlike Systemzeitpunkt, which reads null.
    /// </summary>
    public DateTime Zeitstempel { get; set; }

    public DateTime? Systemzeitpunkt { get; set; }

    public string? Benutzer { get; set; }

    public string? Mandant { get; set; }

    public int Art { get; set; }

    public string? DatensatzId { get; set; }

    public string? ExterneId { get; set; }

    public string? Adressreferenz { get; set; }

    public string? WeitereInfo { get; set; }

    public string? Aktion { get; set; }
}
