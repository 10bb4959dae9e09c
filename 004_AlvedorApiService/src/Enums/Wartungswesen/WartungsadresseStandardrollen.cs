/*
 * Eight standard roles, where Rechnung is 0 here but 1 in VertragDruck.Empfaenger, so the values
 * do not line up.
 */
namespace Alvedor.Api.Service.Enums.Wartungswesen
{
    public enum WartungsadresseStandardrollen
    {
        Rechnung,
        Hausmeister,
        Anlage,
        Hausverwaltung,
        Paechter,
        Mieter,
        Eigentuemer,
        Leistungsempfaenger
    }
}
