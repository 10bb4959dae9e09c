/*
 * Nine transaction kinds in the Nummernkreis namespace, with values 0 to 8, where the WwNeu
 * variants are separate members.
 */
namespace Alvedor.Api.Service.Enums.Nummernkreis;

public enum VorgangsArt {
    Wartungsanlage,
    Wartungsauftrag,
    Wartungsvertrag,
    WartungsvertragWwNeu,
    Wartungsgruppenanlage,
    Wartungsrahmenanlage,
    WartungsauftragWwNeu,
    Montageauftrag,
    Bestellung
}
