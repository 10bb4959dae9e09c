namespace Alvedor.Api.Model.EntityFramework;

/// <summary>
/// Row shapes for raw SQL results. Property names must match the column names the query returns.
/// </summary>
public class DbQueryTuple<TS, T>
{
    public TS Id { get; set; }
    public T Summe { get; set; }
}

/// <summary>
///     Repräsentiert einen FormattableString-Wert, der aus der DB wiedergegeben wird.
/// </summary>
public class DbQueryValue<T>
{
    public T Value { get; set; }
}

public class DbQueryValueStringInt<TS, T>
{
    public TS Dateiendung { get; set; }
    public T Anzahl { get; set; }
}

/// <summary>
///     Als Gruppierung
/// </summary>
public class DbQueryValue<T, TR, TS>
{
    public T Item1 { get; set; }
    public TR Item2 { get; set; }
    public TS Item3 { get; set; }
}
