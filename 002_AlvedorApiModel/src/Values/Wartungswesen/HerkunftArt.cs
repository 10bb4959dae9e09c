/*
 * Manuell is 0 and AutomatischeDrucke is 1; Automatisch is an alias of the latter.
 */
namespace Alvedor.Api.Model.Values.Wartungswesen;

public enum HerkunftArt
{
    Manuell = 0,
    AutomatischeDrucke = 1,
    Automatisch = AutomatischeDrucke, // Name der Aufrufer (004)
}
