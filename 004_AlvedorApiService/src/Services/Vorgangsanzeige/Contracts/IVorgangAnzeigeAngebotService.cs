/*
 * Declares the public contract for Angebot display: a column-definitions container, a filtered
 * DtoAngebot load and an int count per ErgebnisArt and vorgangNr.
 */
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Details;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

public interface IVorgangAnzeigeAngebotService
{
    /// <summary>
    /// The property is get-only, so callers through this contract can read the container but not
    /// replace it.
    /// </summary>
    DtoColumnDefinitionsContainerBase AngebotColumnDefinitionsContainer { get; }

    Task<IEnumerable<DtoAngebot>> LoadAngeboteAsync(DtoVorgangFilterAngebot filter);

    Task<int> LoadAnzahlAsync(ErgebnisArt art, string vorgangNr);
}
