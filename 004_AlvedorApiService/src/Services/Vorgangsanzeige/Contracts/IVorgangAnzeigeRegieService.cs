/*
 * Declares an assembly-internal contract for the Regie side of the Vorgangsanzeige. It loads
 * addresses, counts and details by a vorgangNr string, loads positions by filter, and checks a
 * list of regie numbers.
 */
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Details;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.TableMeta;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

internal interface IVorgangAnzeigeRegieService
{
    Task<IEnumerable<DtoAdresseDetailsRolle>> LoadAdressenAsync(string vorgangNr);

    /// <summary>
    /// Takes a sequence of regie numbers and yields a sequence of strings.
    /// </summary>
    Task<IEnumerable<string>> ValidateAsync(IEnumerable<string> regieNummern);

    Task<IEnumerable<DtoVorgangPosition>> LoadPositionenAsync(DtoVorgangFilter filter);

    DtoTableMeta GetDefaultTableMeta();

    /// <summary>
    /// Exposed as a property, not a method; together with GetDefaultTableMeta it is one of the two
    /// synchronous members.
    /// </summary>
    DtoColumnDefinitionsContainerBase PositionColumnDefinitionsContainer { get; }

    Task<DtoVorgangAnzahlen> LoadAnzahlenAsync(string vorgangNr);

    Task<DtoDetailsBase> LoadDetailsAsync(string vorgangNr);
}
