/*
 * Short-backed codes in steps of ten; ModulUebergreifend aliases Allgemein (0), while ZeitFavo 30
 * through 70 are distinct members.
 */
namespace Alvedor.Api.Model.Values;

public enum GrunddatenTyp : short
{
    Allgemein = 0,
    MandantBezogen  = 10,
    BenutzerBezogen = 20,
    // Namen der Aufrufer (004/006)
    ModulUebergreifend = Allgemein,
    ZeitFavo = 30,
    VorgangsanzeigeMeta = 40,
    Data = 50,
    Webservice = 60,
    AlvedorVirtuelleMenueeinstellung = 70,
}
