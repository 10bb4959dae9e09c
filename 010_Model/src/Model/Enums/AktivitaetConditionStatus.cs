namespace Alvedor.ElasticSearch.Library.Model.Enums;

/// <summary>
/// Statuseinschränkung der Aktivitätensuche (Werte wie AktivitaetenverwaltungSucheStatusFiltertyp im Service).
/// </summary>
public enum AktivitaetConditionStatus
{
    Alle = 0,
    Offen = 1,
    Erledigt = 2
}
