namespace Alvedor.Api.Model.Values.Montageauftrag;

/// <summary>
/// KeinAngabe is -1, so an unset field (0) means NichtErledigt, not "no entry". Offen and Nein also
/// store 0.
/// </summary>
public enum Abschlussart: short
{
    //Keine Angabe
    KeinAngabe = -1,
    NichtErledigt = 0,
    Erledigt = 1,

    /***********************************************************************
     * Falls dieser Wertebereich erweitert wird
     * in Extensions ergänzen!!!
     * TerminaktiivtätStatusExtension
     ********************************************************************* */
    // Namen der Aufrufer (004/006)
    Offen = NichtErledigt,
    OK = Erledigt,
    NichtFestgelegt = KeinAngabe, // Name der Aufrufer (004)
    Nein = NichtErledigt,
}
