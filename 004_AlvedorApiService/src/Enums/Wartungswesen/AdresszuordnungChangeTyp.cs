/*
 * Kinds of change to an address assignment, with values 0 to 3.
 */
namespace Alvedor.Api.Service.Enums.Wartungswesen
{
    public enum AdresszuordnungChangeTyp
    {
        Rolle,
        Adresse,
        Primaer,
        Neuanlage
    }
}
