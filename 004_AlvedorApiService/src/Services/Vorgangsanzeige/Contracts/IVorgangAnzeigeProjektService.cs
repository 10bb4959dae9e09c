/*
 * Declares an internal contract for Projekt display: three column-definition containers, address
 * and details loading by vorgangNr, validation of Projektnummern, three filtered lists, default
 * table meta and combined counts.
 */
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Details;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.TableMeta;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

internal interface IVorgangAnzeigeProjektService
{
    /// <summary>
    /// Each container is get-only and pairs with one filtered load below: positions, Regieauftraege
    /// and Nachtraege.
    /// </summary>
    DtoColumnDefinitionsContainerBase PositionColumnDefinitionsContainer { get; }

    DtoColumnDefinitionsContainerBase RegieZuProjektColumnDefinitionsContainer { get; }

    DtoColumnDefinitionsContainerBase NachtragColumnDefinitionsContainer { get; }

    Task<IEnumerable<DtoAdresseDetailsRolle>> LoadAdressenAsync(string vorgangNr);

    Task<IEnumerable<string>> ValidateAsync(IEnumerable<string> projektNummern);

    /// <summary>
    /// Unlike the two other list loads, this takes the base DtoVorgangFilter rather than a specific
    /// filter type.
    /// </summary>
    Task<IEnumerable<DtoVorgangPosition>> LoadPositionenAsync(DtoVorgangFilter filter);

    DtoTableMeta GetDefaultTableMeta();

    /// <summary>
    /// Returns all counts in one DtoVorgangAnzahlenProjekt instead of an int per ErgebnisArt as the
    /// other display contracts do.
    /// </summary>
    Task<DtoVorgangAnzahlenProjekt> LoadAnzahlenAsync(string vorgangNr);

    Task<IEnumerable<DtoRegieZuProjekt>> LoadRegieauftraegeAsync(DtoVorgangFilterRegieZuProjekt filter);

    Task<IEnumerable<DtoNachtrag>> LoadNachtraegeAsync(DtoVorgangFilterNachtrag filter);

    /// <summary>
    /// Returns the base DtoDetailsBase type.
    /// </summary>
    Task<DtoDetailsBase> LoadDetailsAsync(string vorgangNr);
}
