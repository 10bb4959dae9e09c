/*
 * Filter for Softwarepflege printing, made of an optional Abteilung number, a Brennstoffart string
 * and a flag for Weblizenzen only.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen;

public class DtoSoftwarepflegeDruckFilter
{
    public int? Abteilung { get; set; }
    public string AnlagenBrennstoffart { get; set; }
    public bool NurWeblizenzen { get; set; }
}
