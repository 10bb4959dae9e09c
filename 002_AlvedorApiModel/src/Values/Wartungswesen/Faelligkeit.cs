/*
 * Values 1 to 12 in declaration order from FaelligJan; the leading zeros are plain decimal
 * literals, and a default of 0 is undefined.
 */
namespace Alvedor.Api.Model.Values.Wartungswesen;

public enum Faelligkeit
{
    FaelligJan = 01,
    FaelligFeb = 02,
    FaelligMaer = 03,
    FaelligApr = 04,
    FaelligMai = 05,
    FaelligJun = 06,
    FaelligJul = 07,
    FaelligAug = 08,
    FaelligSep = 09,
    FaelligOkt = 10,
    FaelligNov = 11,
    FaelligDez = 12
}
