/*
 * Three levels, Neutral 0, Warnung 1 and Gesperrt 2; a default value is Neutral.
 */
namespace Alvedor.Api.Model.Values.Adresse;

public enum Sperrvermerk
{
    Neutral = 0,
    Warnung = 1,
    Gesperrt = 2
}
