/*
 * Four codes, Immer 0 through Nie 3; a default value is Immer.
 */
namespace Alvedor.Api.Model.Values;

public enum PosTextKennzeichen
{
    Immer = 0,
    NurAngebot = 1,
    NurRechnung = 2,
    Nie = 3
}
