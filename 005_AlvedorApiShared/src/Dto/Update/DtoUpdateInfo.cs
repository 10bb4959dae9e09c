/*
 * Describes an available update: its version and two download URLs.
 */
using System;

namespace Alvedor.Api.Shared.Dto.Update;

public class DtoUpdateInfo
{
    public Version Version { get; set; }
    public string Url { get; set; }
    public string ZipUrl { get; set; }
}
