using Alvedor.Api.Service.Services.Druck.Contracts;
using evrilix.Reporting;

namespace Alvedor.Api.Service.Services.Druck;

/// <summary>
/// Erzeugt für jeden Druck eine eigene List &amp; Label-Instanz.
/// </summary>
internal class ListLabelFactory : IListLabelFactory
{
    /// <summary>
    /// A new instance on every call; none is cached or shared.
    /// </summary>
    public ListLabel CreateListLabel() => new();
}
