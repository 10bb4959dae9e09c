/*
 * Public contract that loads and saves a DtoTableMeta per ErgebnisArt and lists column definition
 * containers.
 */
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.TableMeta;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

public interface IVorgangAnzeigeTableService
{
    Task<DtoTableMeta> LoadTableMetaAsync(ErgebnisArt art);

    Task SaveTableMetaAsync(ErgebnisArt art, DtoTableMeta tableMeta);

    /// <summary>
    /// Synchronous, and unlike the two table meta members it takes no ErgebnisArt.
    /// </summary>
    IEnumerable<DtoColumnDefinitionsContainerBase> LoadColumnDefinitions();
}
