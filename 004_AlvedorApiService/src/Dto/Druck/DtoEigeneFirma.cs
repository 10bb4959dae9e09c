/*
 * Holds the company's address, logo and tax numbers for printing. Logo starts as a blank 10 by 10
 * bitmap, so it is not null unless it is reassigned.
 */
using System.Drawing;
using Alvedor.Api.Service.Dto.Adressen;

namespace Alvedor.Api.Service.Dto.Druck;

public class DtoEigeneFirma
{
    public DtoAdresseDetails Firmenadresse { get; set; }
    public Image Logo { get; set; } = new Bitmap(10, 10);
    public string UmsatzsteuerNummer { get; set; }
    public string UmsatzsteuerIdNummer { get; set; }
}
