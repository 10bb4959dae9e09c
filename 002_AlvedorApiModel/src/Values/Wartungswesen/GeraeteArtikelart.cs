/*
 * Five codes, 0 to 4; a default value is ZuordnungsArtikel.
 */
namespace Alvedor.Api.Model.Values.Wartungswesen;

public enum GeraeteArtikelart
{
    ZuordnungsArtikel = 0,
    ErsatzteilArtikel = 1,
    VerschleissArtikel = 2,
    AlternativArtikel =3,
    SonstigerArtikel = 4
}
