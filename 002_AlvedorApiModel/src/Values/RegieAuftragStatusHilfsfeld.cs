namespace Alvedor.Api.Model.Values;

public enum RegieAuftragStatusHilfsfeld
{
    //Selber Nummerierung wie Projekt... steht aber in scheinbar anderen Programmkomponenten
    NichtFreigegeben = 0,
    OhneRechnungn = 1,
    /// <summary>
    /// Values 2 and 3 are unassigned; numbering jumps from 1 to 4.
    /// </summary>
    NochNichtVergben = 4,
    Erhalten = 5,
    Abgeschlossen = 6,
    NichtErhalten = 7,
}
