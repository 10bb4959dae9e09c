/*
 * Columns a work-queue filter can target: order number, postcode or appointment.
 */
namespace Alvedor.Api.Service.Enums.MobilerMonteur;
public enum ArbeitsvorratFilterSpalte
{
    MontageauftragNr,
    Plz,
    Termin
}
