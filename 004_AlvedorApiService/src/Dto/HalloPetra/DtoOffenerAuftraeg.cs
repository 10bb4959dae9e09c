/*
 * Describes one open order with its numbers, subject, client and two addresses. All properties are
 * init-only, so they can be set only in an object initializer. Auftraganlage is nullable.
 */
using System;
using Alvedor.Api.Service.Dto.Adressen;

namespace Alvedor.Api.Service.Dto.HalloPetra;

public class DtoOffenerAuftraeg
{
    public string Auftragsnummer { get; init; }
    public string Betreff { get; init; }
    public string Auftraggeber { get; init; }
    public string ExterneAuftragsnummer { get; init; }
    public DtoAdresse Projektadresse { get; init; }
    public DtoAdresse Rechnungsadresse { get; init; }

    public DateTime? Auftraganlage { get; init; }
}
