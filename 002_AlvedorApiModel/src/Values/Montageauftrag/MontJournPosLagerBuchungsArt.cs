/*
 * Codes in steps of ten from 10 to 40; a default value of 0 is not a defined member.
 */
namespace Alvedor.Api.Model.Values.Montageauftrag;

public enum MontJournPosLagerBuchungsArt
{
    InitialMengeUnveraendert = 10,
    DifferenzOhneBaustellenlagerbuchung = 20,
    DifferenzVerbleibtImKfzLager = 30,
    DifferenzInAktivitaetMelden = 40

}
