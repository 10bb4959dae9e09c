namespace Alvedor.Api.Model.Values;

/// <summary>
/// Eigen stores 0, so it cannot be told apart from Lagernd.
/// </summary>
public enum GeraetStatus
{
    Lagernd =0,
    Ausgegeben =1,
    Eigen = Lagernd, // Name der Aufrufer (004): nicht ausgegeben
}
