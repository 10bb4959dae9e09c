/*
 * Describes a Lohnart: its id, label, processing marker, fixed amount, and whether it may be
 * selected.
 */
using Alvedor.Api.Model.Entities.Personal;

namespace Alvedor.Api.Service.Dto.Zeiterfassung;

public class DtoLohnart
{
    public int Id { get; set; }

    public string Bezeichnung { get; set; }

    public VerarbeitungsMerker VerarbMerker { get; set; }

    public decimal FixBetrag { get; set; }

    public bool Selektierbar { get; set; }
}
