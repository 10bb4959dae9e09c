/*
 * Short-backed codes 0 to 6; numbering differs from HauptvorgangArt, where Regie is 0 rather than
 * 1.
 */
namespace Alvedor.Api.Model.Values;

public enum TextbausteinVorgangsArt :short
{
    Sonstiges = 0,
    Regie = 1,
    Projekt = 2,
    Wartung = 3,
    Adresse = 4,
    Aktivitaet = 5,
    Mahnung = 6
}
