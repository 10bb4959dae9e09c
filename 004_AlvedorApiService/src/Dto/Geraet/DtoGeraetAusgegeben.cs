/*
 * Adds to a device the date since which it has been issued.
 */
using System;

namespace Alvedor.Api.Service.Dto.Geraet;

public class DtoGeraetAusgegeben : DtoGeraet
{
    public DateTime AusgegebenSeit { get; set; }
}
