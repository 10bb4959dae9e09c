/*
 * Three int codes, 0 to 2; a default value is Regie.
 */
namespace Alvedor.Api.Model.Values;

public enum HauptvorgangArt  
{
    Regie = 0,
    Projekt = 1,
    Wartung = 2,
}
