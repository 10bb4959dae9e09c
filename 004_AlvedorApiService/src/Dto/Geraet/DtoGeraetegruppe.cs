/*
 * Lists a device group's members as plain strings rather than DtoGeraet objects.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Geraet;

public class DtoGeraetegruppe
{
    public int Id { get; set; }
    public string Bezeichnung { get; set; }
    public IEnumerable<string> Geraete { get; set; }
}
