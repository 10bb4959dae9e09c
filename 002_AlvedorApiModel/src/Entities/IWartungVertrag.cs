namespace Alvedor.Api.Model.Entities;

/// <summary>
/// Kennzeichnet einen Wartungsvertrag einer Anlage (siehe <see cref="IAnlageMitVertraege{T}"/>).
/// </summary>
public interface IWartungVertrag
{
}
