/*
 * The only member is ArtikelScanner (10); a default value of 0 is not defined.
 */
namespace Alvedor.Api.Model.Values.Buchungsautomat;

public enum BuchungsautomatHerkunft
{
    ArtikelScanner = 10
}
