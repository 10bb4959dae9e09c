namespace Alvedor.Api.Model.Values.Wartungswesen;

public enum Anlagenart
{
    NichtZugewiesen = -1,
    Rahmen = 0,
    Gruppe = 1,
    Anlage = 2
}
