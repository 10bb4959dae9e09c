/*
 * Order change kinds, whose Display names carry the umlaut spelling that the member names avoid.
 */
using System.ComponentModel.DataAnnotations;

namespace Alvedor.Api.Service.Enums.Montageauftrag;

public enum ActionKey
{
    [Display(Name = "Terminveränderung")]
    Terminveraenderung,
    [Display(Name = "Auftragsänderung")]
    Auftragsaenderung,
    [Display(Name = "Auftragsentzug")]
    Auftragsentzug
}
