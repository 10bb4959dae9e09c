/*
 * There are two states, and a default value is LokalVerfuegbar because it is 0.
 */
namespace Alvedor.Api.Model.Values.Adresse;

public enum VerfuegbarStatus
{
    LokalVerfuegbar = 0,
    AllgemeinGueltig = 1
}
