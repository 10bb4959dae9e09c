/*
 * Describes an exported file by its name, its size as a long and a Uri to it.
 */
using System;

namespace Alvedor.Api.Service.Dto.Azure;

public class DtoExportInfo
{
    public long Dateigroesse { get; set; }
    public Uri ExchangeFileUri { get; set; }
    public string Dateiname { get; set; }
}
