namespace Alvedor.Api.Model.Values;

public enum GeraetStatus
{
    Lagernd =0,
    Ausgegeben =1,
}
