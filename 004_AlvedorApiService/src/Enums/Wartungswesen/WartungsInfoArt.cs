/*
 * Three maintenance info kinds, in the same order and with the same values as InfoGrenzeTyp.
 */
namespace Alvedor.Api.Service.Enums.Wartungswesen
{
    public enum WartungsInfoArt
    {
        Ueberfaellige,
        Vereinbarte,
        Stoerungen
    }
}
