namespace Alvedor.Api.Model.Values;

/// <summary>
/// The single member is 99; the default zero matches no named value here.
/// </summary>
public enum RegieAuftragStatusEigeneHilfsfeld
{
    //Standard Status für eigene Hilfsfelder (entspricht der vorher fixierten Status Nicht Freigegeben / keine Rechnung)
    Standard = 99,
}
