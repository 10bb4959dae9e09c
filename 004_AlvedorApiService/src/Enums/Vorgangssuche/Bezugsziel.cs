/*
 * Two reference targets, Aktivitaet at 0 and Archiv at 1.
 */
namespace Alvedor.Api.Service.Enums.Vorgangssuche
{

public enum Bezugsziel {
		Aktivitaet,
		Archiv
	}

}
