namespace Alvedor.Api.Model.Values;

public enum ProjektHauptstatus : short
{
    NochNichtVergeben = 0,
    NichtErhalten = 1,
    NeuAusgeschrieben = 2,
    Ersatzangebot = 3,
    Zurueckgestellt = 4,
    NichtErhaltenZuTeuer = 5,
    NichtErhaltenSonstigeGruende = 6,
    Zugesagt = 7,
    Erhalten = 8,
    Abgeschlossen = 9
}
