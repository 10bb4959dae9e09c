/*
 * Checks read, write and delete access for a maintenance permission; when no permission is passed,
 * each check uses Wartung_Allgemein.
 */
using System.Threading.Tasks;
using Alvedor.Api.Service.Dto.Recht;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts
{
    internal interface IWartungRechtService
	{
		Task EnsureLeseZugriffAsync(Recht recht = Recht.Wartung_Allgemein);

        Task EnsureSchreibZugriffAsync(Recht recht = Recht.Wartung_Allgemein);

		Task EnsureLoeschZugriffAsync(Recht recht = Recht.Wartung_Allgemein);
    }
}
