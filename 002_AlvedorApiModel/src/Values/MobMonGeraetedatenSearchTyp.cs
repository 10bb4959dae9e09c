/*
 * Two values, Ebene 0 and Gruppe 1; a default value is Ebene.
 */
namespace Alvedor.Api.Model.Values;

public enum MobMonGeraetedatenSearchTyp
{
    Ebene = 0,
    Gruppe = 1,
}
