/*
 * Strasse is 0 and Postfach is 1, so a default OrtTyp value is Strasse.
 */
namespace Alvedor.Api.Model.Values.Adresse;

public enum OrtTyp 
{
    Strasse = 0,
    Postfach = 1
}
