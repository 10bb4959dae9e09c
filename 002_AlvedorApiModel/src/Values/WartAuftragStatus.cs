/*
 * Seven sequential codes, 0 to 6; a default value is Angebot.
 */
namespace Alvedor.Api.Model.Values;

public enum WartAuftragStatus
{
    Angebot = 0,
    Angelegt = 1,
    AuftragGedruckt = 2,
    PositionenAngelegt = 3,
    RechnungFreigegeben = 4,
    RechnungGedruckt = 5,
    OhneRechnungAbgeschlossen = 6
}
