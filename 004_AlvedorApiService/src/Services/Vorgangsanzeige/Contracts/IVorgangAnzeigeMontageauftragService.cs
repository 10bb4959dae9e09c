/*
 * Declares the public contract for Montageauftrag display: columns, a count per ErgebnisArt and
 * vorgangNr, a Status-to-string lookup and filtered DtoMontageauftrag loading.
 */
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

public interface IVorgangAnzeigeMontageauftragService
{
    DtoColumnDefinitionsContainerBase MontageauftragColumnDefinitionsContainer { get; }

    Task<int> LoadAnzahlAsync(ErgebnisArt art, string vorgangNr);

    /// <summary>
    /// Status here is the Model.Values.Montageauftrag type; the lookup is synchronous, unlike the
    /// loads.
    /// </summary>
    IDictionary<Status, string> GetMontageauftragStatus();

    Task<IEnumerable<DtoMontageauftrag>> LoadMontageauftraegeAsync(DtoVorgangFilterMontageauftrag filter);
}
