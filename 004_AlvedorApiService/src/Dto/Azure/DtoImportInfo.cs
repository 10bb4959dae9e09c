/*
 * Names a file to import together with the Guid of the container holding it.
 */
using System;

namespace Alvedor.Api.Service.Dto.Azure;

public class DtoImportInfo
{
    public Guid ContainerId { get; set; }
    public string Dateiname { get; set; }
}
