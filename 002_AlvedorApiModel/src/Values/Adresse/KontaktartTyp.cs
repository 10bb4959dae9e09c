/*
 * Short-backed values: OhneZuordnung is -1, followed by Privat 0 and Geschaeftlich 1.
 */
namespace Alvedor.Api.Model.Values.Adresse;

public enum KontaktartTyp : short
{
    OhneZuordnung = -1,
    Privat =  0,
    Geschaeftlich = 1,
}
// ReSharper restore InconsistentNaming
