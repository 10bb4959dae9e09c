/*
 * One Montjournal entry: its id, whether it came from the time app, and the kind, address, number
 * and subject of the linked process.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Adressen;

namespace Alvedor.Api.Service.Dto.Zeiterfassung;

public class DtoMontjournalEintrag
{
    public int MontJournId { get; set; }

    public bool AusZeitApp { get; set; }

    public ArbeitszeitVorgangsart VorgangArt { get; set; }

    public DtoAdresse Adresse { get; set; }

    public string VorgangNummer { get; set; }

    public string VorgangBetreff { get; set; }
}
