/*
 * Links a user name and a date to an activity id, under its own Id.
 */
using System;

namespace Alvedor.Api.Service.Dto.Aktivitaeten;

public class DtoHilfreich
{
    public int Id { get; set; }
    public int AktivitaetenId { get; set; }
    public string Benutzer { get; set; }
    public DateTime Datum { get; set; }
}
