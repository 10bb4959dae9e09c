/*
 * Short-backed; Alle is -1 and 0 is undefined, so a default value matches no member.
 */
namespace Alvedor.Api.Model.Values.Referenzdaten;

public enum ReferenzenTyp : short
{
   Alle = -1,
   Einlesen =1,
   UmlesenEan = 2,
   Manuell = 3
}
